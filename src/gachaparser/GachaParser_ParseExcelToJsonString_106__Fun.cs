/*
 * Handles the prizes worksheet response by parsing the list feed. Each row becomes a prize
 * definition with an id, a weight, a force_total count, a force_total_columns list, and a prizes
 * list built from numbered column groups. Rows are grouped by their roulette name in the gachas
 * map of the shared result. The last step sets bPrizes[0], which releases the wait loop in
 * ParseExcelToJsonString.
 */
using System;

namespace zaltanix.gachaparser {
	public class GachaParser_ParseExcelToJsonString_106__Fun : global::haxe.lang.Function {
		
		public GachaParser_ParseExcelToJsonString_106__Fun(bool[] bPrizes, object all) : base(1, 0) {
			this.bPrizes = bPrizes;
			this.all = all;
		}
		
		
		public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1) {
			// Every $ in the raw text becomes _ before parsing, which is why keys are looked up as
			// gsx_name and _t. Any $ inside cell text is changed too. When the argument arrives as
			// a number, it is converted to a string first.
			object resultP = new global::haxe.format.JsonParser(((string) (global::haxe.root.StringTools.replace(((string) (((__fn_dyn1 == global::haxe.lang.Runtime.undefined)) ? (global::haxe.lang.Runtime.toString(__fn_float1)) : (global::haxe.lang.Runtime.toString(__fn_dyn1))) ), "$", "_")) )).parseRec();
			int i = 0;
			object entryArray = ((object) (global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(resultP, "feed", 1136181086, true), "entry", 1887860850, true)) );
			int len = ((global::haxe.root.Array<object>) (entryArray) ).length;
			while ((i < len)) {
				object docEntry = ((object) (((global::haxe.root.Array<object>) (entryArray) )[i]) );
				 ++ i;
				// Starts from defaults that the calls below overwrite: an empty id, empty prizes
				// and column lists, and zero weight and force_total.
				object prize = ((object) (new global::haxe.lang.DynamicObject(new int[]{23515, 829087137, 1668924814}, new object[]{"", new global::haxe.root.Array<object>(new object[]{}), new global::haxe.root.Array<object>(new object[]{})}, new int[]{27685240, 1056771888}, new double[]{0.0, 0.0})) );
				global::haxe.lang.Runtime.setField(((object) (prize) ), "id", 23515, ((object) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_name", 676601310, true), "_t", 21301, true))) ));
				// Std.parseInt reads the weight text as an integer before it is stored as a
				// double.
				global::haxe.lang.Runtime.setField_f(((object) (prize) ), "weight", 27685240, global::haxe.lang.Runtime.toDouble(global::haxe.root.Std.parseInt(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_weight", 1613457355, true), "_t", 21301, true))) ))));
				global::haxe.lang.Runtime.setField_f(((object) (prize) ), "force_total", 1056771888, global::haxe.lang.Runtime.toDouble(global::haxe.root.Std.parseInt(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_forcetotal", 1699998156, true), "_t", 21301, true))) ))));
				// force_total_columns is a comma-separated list of ints; an empty cell leaves it
				// empty.
				global::haxe.root.Array<object> force_qty_columns = ((global::haxe.root.Array<object>) (global::haxe.lang.Runtime.callField(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_forcetotalcolumns", 746050705, true), "_t", 21301, true), "split", 24046298, new global::haxe.root.Array<object>(new object[]{","}))) );
				int columnIndex = 0;
				while ((columnIndex < ((global::haxe.root.Array<object>) (force_qty_columns) ).length)) {
					string column = global::haxe.lang.Runtime.toString(((object) (((global::haxe.root.Array<object>) (force_qty_columns) )[columnIndex]) ));
					 ++ columnIndex;
					// Skipping empty pieces turns "2,,5" into [2, 5].
					if (!(string.Equals(((string) (column) ), ""))) {
						((global::haxe.root.Array<object>) (global::haxe.lang.Runtime.getField(((object) (prize) ), "force_total_columns", 1668924814, true)) ).push(((object) (global::haxe.root.Std.parseInt(((string) (column) ))) ));
					}
				}
				
				string prizeName = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(docEntry, "gsx_roulettename", 1998985170, true), "_t", 21301, true))) );
				// Prize columns are numbered from 1. The loop stops at the first k with no
				// gsx_prizeK column, or at a cell that reads exactly empty. Columns after either
				// stop are never read.
				int k = 1;
				string currentColumn = ((string) (global::haxe.lang.Runtime.concat("gsx_prize", global::haxe.lang.Runtime.toString(((int) (k) )))) );
				while (global::haxe.root.Reflect.hasField(((object) (docEntry) ), ((string) (currentColumn) ))) {
					// Each entry starts with an empty category and force_qty, hightlight false,
					// qty 0 and probability 1.0.
					object pFinal = ((object) (new global::haxe.lang.DynamicObject(new int[]{762063614, 1502407842, 1638619332}, new object[]{"", "", false}, new int[]{5645366, 198567605}, new double[]{0.0, 1.0})) );
					string str = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), ((string) (currentColumn) )), "_t", 21301, true))) );
					if (string.Equals(((string) (str) ), "empty")) {
						break;
					}
					
					global::haxe.lang.Runtime.setField(((object) (pFinal) ), "category", 762063614, ((object) (str) ));
					global::haxe.lang.Runtime.setField_f(((object) (pFinal) ), "qty", 5645366, global::haxe.lang.Runtime.toDouble(global::haxe.root.Std.parseInt(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), ((string) (global::haxe.lang.Runtime.concat("gsx_qty", global::haxe.lang.Runtime.toString(((int) (k) )))))), "_t", 21301, true))) ))));
					// force_qty keeps the raw cell value without conversion. The qtyK and
					// forceqtyK columns are read without a presence check, unlike probabilityK
					// below.
					global::haxe.lang.Runtime.setField(((object) (pFinal) ), "force_qty", 1502407842, global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), ((string) (global::haxe.lang.Runtime.concat("gsx_forceqty", global::haxe.lang.Runtime.toString(((int) (k) )))))), "_t", 21301, true));
					// A missing probabilityK column gives 1.0; a present one goes through
					// Std.parseFloat.
					if (global::haxe.root.Reflect.hasField(((object) (docEntry) ), ((string) (global::haxe.lang.Runtime.concat("gsx_probability", global::haxe.lang.Runtime.toString(((int) (k) )))) ))) {
						global::haxe.lang.Runtime.setField_f(((object) (pFinal) ), "probability", 198567605, global::haxe.root.Std.parseFloat(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), ((string) (global::haxe.lang.Runtime.concat("gsx_probability", global::haxe.lang.Runtime.toString(((int) (k) )))) )), "_t", 21301, true)))) ));
					}
					else {
						global::haxe.lang.Runtime.setField_f(((object) (pFinal) ), "probability", 198567605, 1.0);
					}
					
					// The match is exact and case-sensitive: only Yes sets hightlight, so yes or
					// YES give false.
					if (string.Equals(global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), ((string) (global::haxe.lang.Runtime.concat("gsx_hightlight", global::haxe.lang.Runtime.toString(((int) (k) )))) )), "_t", 21301, true)), "Yes")) {
						global::haxe.lang.Runtime.setField(((object) (pFinal) ), "hightlight", 1638619332, ((object) (true) ));
					}
					else {
						global::haxe.lang.Runtime.setField(((object) (pFinal) ), "hightlight", 1638619332, ((object) (false) ));
					}
					
					((global::haxe.root.Array<object>) (global::haxe.lang.Runtime.getField(((object) (prize) ), "prizes", 829087137, true)) ).push(((object) (pFinal) ));
					 ++ k;
					currentColumn = ((string) (global::haxe.lang.Runtime.concat("gsx_prize", global::haxe.lang.Runtime.toString(((int) (k) )))) );
				}
				
				// The first row with a given roulette name creates its list. Later rows with the
				// same name append to it, so each list keeps sheet order.
				if ((((global::haxe.root.Array<object>) (((global::haxe.ds.StringMap) (global::haxe.lang.Runtime.getField(((object) (this.all) ), "gachas", 1247792625, true)) ).@get(prizeName)) ) == default(global::haxe.root.Array<object>))) {
					global::haxe.root.Array<object> prizeList = new global::haxe.root.Array<object>(new object[]{});
					((global::haxe.ds.StringMap) (global::haxe.lang.Runtime.getField(((object) (this.all) ), "gachas", 1247792625, true)) ).@set(prizeName, ((object) (prizeList) ));
				}
				
				((global::haxe.root.Array<object>) (((global::haxe.ds.StringMap) (global::haxe.lang.Runtime.getField(((object) (this.all) ), "gachas", 1247792625, true)) ).@get(prizeName)) ).push(((object) (prize) ));
			}
			
			((bool[]) (this.bPrizes) )[0] = true;
			return default(object);
		}
		
		
		/// <summary>
		/// Shared with ParseExcelToJsonString; writing index 0 is how completion is reported back
		/// to the waiting thread.
		/// </summary>
		public bool[] bPrizes;
		
		/// <summary>
		/// The result object is also filled by the categories callback; this class touches only its
		/// gachas map.
		/// </summary>
		public object all;
		
	}
}
