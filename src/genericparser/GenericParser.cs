namespace zaltanix.genericparser {
	public class GenericParser : global::haxe.lang.HxObject {
		
		public GenericParser(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public GenericParser() {
			global::zaltanix.genericparser.GenericParser.__hx_ctor_zaltanix_genericparser_GenericParser(this);
		}
		
		
		public static void __hx_ctor_zaltanix_genericparser_GenericParser(global::zaltanix.genericparser.GenericParser __hx_this) {
		}
		
		
		/// <summary>
		/// Fetches one worksheet of a public spreadsheet and returns its rows keyed by each row's
		/// key value. Blocks the calling thread until the response callback has run, so it must not
		/// be called on a thread that the callback itself needs. A failed request throws.
		/// </summary>
		public static global::haxe.ds.StringMap ParseSheetToObject(string spreadsheetID, int sheetNumber) {
			global::haxe.ds.StringMap all = new global::haxe.ds.StringMap();
			string url = global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("http://spreadsheets.google.com/feeds/list/", spreadsheetID), "/"), global::haxe.lang.Runtime.toString(((object) (sheetNumber) ))), "/public/values?alt=json");
			// One-element array so the callback can flip the flag by reference.
			bool[] completed = new bool[]{false};
			global::haxe.Http h = new global::haxe.Http(url);
			h.onData = new global::zaltanix.genericparser.GenericParser_ParseSheetToObject_24__Fun(completed, all);
			h.onError = new global::zaltanix.genericparser.GenericParser_OnSheetRequestError__Fun();
			h.request(((object) (false) ));
			// Polls every 100 ms until onData has run; a failed request has thrown from onError.
			while (!(completed[0])) {
				global::System.Threading.Thread.Sleep(100);
			}
			
			return all;
		}
		
		
		/// <summary>
		/// Same as ParseSheetToObject, serialised to a JSON string.
		/// </summary>
		public static string ParseSheetToString(string spreadsheetID, int sheetNumber) {
			return global::haxe.format.JsonPrinter.print(global::zaltanix.genericparser.GenericParser.ParseSheetToObject(spreadsheetID, sheetNumber), default(global::haxe.lang.Function), default(string));
		}
		
	}
}
