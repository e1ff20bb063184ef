/*
 * Downloads two worksheets of a public spreadsheet, one of categories and one of prizes, and
 * merges them into a single JSON string. Each request gets its own callback object. Both callbacks
 * write into one shared result that holds a categories map and a gachas map. Each callback sets
 * its own one-element bool array when it is done. The calling thread polls those flags and prints
 * the result only after both callbacks have finished.
 */
using zaltanix.genericparser;

namespace zaltanix.gachaparser {
	public class GachaParser : global::haxe.lang.HxObject {
		
		public GachaParser(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public GachaParser() {
			global::zaltanix.gachaparser.GachaParser.__hx_ctor_zaltanix_gachaparser_GachaParser(this);
		}
		
		
		public static void __hx_ctor_zaltanix_gachaparser_GachaParser(global::zaltanix.gachaparser.GachaParser __hx_this) {
		}
		
		
		public static string ParseExcelGachasStd(string spreadsheetID, int firstPage) {
			// Null sheet IDs select the defaults below: sheet 1 for prizes and sheet 2 for
			// categories.
			return global::zaltanix.gachaparser.GachaParser.ParseExcelToJsonString(spreadsheetID, null, null);
		}
		
		
		public static string ParseExcelToJsonString(string spreadsheetID, object prizesSheetID, object categorySheetID) {
			object categorySheet = ((categorySheetID == null) ? ((object) (2) ) : categorySheetID);
			object prizesSheet = ((prizesSheetID == null) ? ((object) (1) ) : prizesSheetID);
			// One-element arrays act as mutable boxes. The callbacks hold the same array, so their
			// write to index 0 is seen by the loop below.
			bool[] bCategories = new bool[]{false};
			bool[] bPrizes = new bool[]{false};
			object all = ((object) (null) );
			global::haxe.ds.StringMap categories = new global::haxe.ds.StringMap();
			global::haxe.ds.StringMap gachas = new global::haxe.ds.StringMap();
			// The callbacks read these two maps back under the names categories and gachas.
			all = ((object) (new global::haxe.lang.DynamicObject(new int[]{16751324, 1247792625}, new object[]{categories, gachas}, new int[]{}, new double[]{})) );
			global::haxe.Http httpForCategories = new global::haxe.Http(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("http://spreadsheets.google.com/feeds/list/", spreadsheetID), "/"), global::haxe.lang.Runtime.toString(categorySheet)), "/public/values?alt=json"));
			httpForCategories.onData = new global::zaltanix.gachaparser.GachaParser_ParseExcelToJsonString_63__Fun(bCategories, ((object) (all) ));
			httpForCategories.onError = new global::zaltanix.genericparser.GenericParser_OnSheetRequestError__Fun();
			// Passing false issues a GET request.
			httpForCategories.request(((object) (false) ));
			global::haxe.Http httpForPrizes = new global::haxe.Http(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat(global::haxe.lang.Runtime.concat("http://spreadsheets.google.com/feeds/list/", spreadsheetID), "/"), global::haxe.lang.Runtime.toString(prizesSheet)), "/public/values?alt=json"));
			httpForPrizes.onData = new global::zaltanix.gachaparser.GachaParser_ParseExcelToJsonString_106__Fun(bPrizes, ((object) (all) ));
			httpForPrizes.onError = new global::zaltanix.genericparser.GenericParser_OnSheetRequestError__Fun();
			httpForPrizes.request(((object) (false) ));
			// Waits until both sheets have been filled in; a failed request has thrown from onError.
			while (((( !(bCategories[0]) )) || (( !(bPrizes[0]) )))) {
				global::System.Threading.Thread.Sleep(100);
			}
			
			// With no replacer and no indent, the JSON is printed without added whitespace.
			return global::haxe.format.JsonPrinter.print(((object) (all) ), default(global::haxe.lang.Function), default(string));
		}
		
	}
}
