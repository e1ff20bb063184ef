/*
 * Handles the categories worksheet response. After turning every $ into _ and parsing, it builds
 * one object per row holding the type and json cell texts. Each object is filed under the row's
 * category name in the categories map of the shared result. Rows sharing a category name append to
 * one list in sheet order. Setting bCategories[0] at the end lets ParseExcelToJsonString stop
 * waiting.
 */
using System;

namespace zaltanix.gachaparser {
	public class GachaParser_ParseExcelToJsonString_63__Fun : global::haxe.lang.Function {
		
		public GachaParser_ParseExcelToJsonString_63__Fun(bool[] bCategories, object all) : base(1, 0) {
			this.bCategories = bCategories;
			this.all = all;
		}
		
		
		public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1) {
			object resultC = new global::haxe.format.JsonParser(((string) (global::haxe.root.StringTools.replace(((string) (((__fn_dyn1 == global::haxe.lang.Runtime.undefined)) ? (global::haxe.lang.Runtime.toString(__fn_float1)) : (global::haxe.lang.Runtime.toString(__fn_dyn1))) ), "$", "_")) )).parseRec();
			int i = 0;
			object entryArray = ((object) (global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(resultC, "feed", 1136181086, true), "entry", 1887860850, true)) );
			int len = ((global::haxe.root.Array<object>) (entryArray) ).length;
			while ((i < len)) {
				object docEntry = ((object) (((global::haxe.root.Array<object>) (entryArray) )[i]) );
				 ++ i;
				// Both fields start as empty strings and are overwritten from gsx_type and
				// gsx_json below.
				object category = ((object) (new global::haxe.lang.DynamicObject(new int[]{1181237800, 1292432058}, new object[]{"", ""}, new int[]{}, new double[]{})) );
				string categoryName = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_category", 1876532241, true), "_t", 21301, true))) );
				global::haxe.lang.Runtime.setField(((object) (category) ), "type", 1292432058, ((object) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_type", 744332877, true), "_t", 21301, true))) ));
				global::haxe.lang.Runtime.setField(((object) (category) ), "json", 1181237800, ((object) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_json", 633138619, true), "_t", 21301, true))) ));
				// Only the first row of a category creates its list. The category name is used
				// only as the map key and is not stored in the row object.
				if ((((global::haxe.root.Array<object>) (((global::haxe.ds.StringMap) (global::haxe.lang.Runtime.getField(((object) (this.all) ), "categories", 16751324, true)) ).@get(categoryName)) ) == default(global::haxe.root.Array<object>))) {
					global::haxe.root.Array<object> categoryList = new global::haxe.root.Array<object>(new object[]{});
					((global::haxe.ds.StringMap) (global::haxe.lang.Runtime.getField(((object) (this.all) ), "categories", 16751324, true)) ).@set(categoryName, ((object) (categoryList) ));
				}
				
				((global::haxe.root.Array<object>) (((global::haxe.ds.StringMap) (global::haxe.lang.Runtime.getField(((object) (this.all) ), "categories", 16751324, true)) ).@get(categoryName)) ).push(((object) (category) ));
			}
			
			((bool[]) (this.bCategories) )[0] = true;
			return default(object);
		}
		
		
		/// <summary>
		/// The same array the caller polls; only index 0 is used.
		/// </summary>
		public bool[] bCategories;
		
		/// <summary>
		/// The shared result; this callback writes only its categories map.
		/// </summary>
		public object all;
		
	}
}
