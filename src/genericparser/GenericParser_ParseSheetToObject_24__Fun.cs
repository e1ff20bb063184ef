/*
 * Converts one worksheet response into a map of row objects for GenericParser.ParseSheetToObject.
 * After every $ and ç in the raw text becomes _, it walks each feed entry's gsx columns and picks
 * a conversion from the column-name prefix. Each value is stored under the column name with that
 * prefix stripped. The row's map key comes from a key- column or the first non-empty plain column.
 * A calc- column fetches another sheet recursively, blocking inside this callback. Setting
 * completed[0] at the end releases the caller's polling loop.
 */
using System;

namespace zaltanix.genericparser {
	public class GenericParser_ParseSheetToObject_24__Fun : global::haxe.lang.Function {
		
		public GenericParser_ParseSheetToObject_24__Fun(bool[] completed, global::haxe.ds.StringMap all) : base(1, 0) {
			this.completed = completed;
			this.all = all;
		}
		
		
		public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1) {
			// Both replacements apply to the whole response, cell text included, so a ç inside a
			// value also becomes _.
			object result = new global::haxe.format.JsonParser(((string) (global::haxe.root.StringTools.replace(((string) (global::haxe.root.StringTools.replace(((string) (((__fn_dyn1 == global::haxe.lang.Runtime.undefined)) ? (global::haxe.lang.Runtime.toString(__fn_float1)) : (global::haxe.lang.Runtime.toString(__fn_dyn1))) ), "$", "_")) ), "ç", "_")) )).parseRec();
			int i = 0;
			object entryArray = ((object) (global::haxe.lang.Runtime.getField(global::haxe.lang.Runtime.getField(result, "feed", 1136181086, true), "entry", 1887860850, true)) );
			int len = ((global::haxe.root.Array<object>) (entryArray) ).length;
			while ((i < len)) {
				object docEntry = ((object) (((global::haxe.root.Array<object>) (entryArray) )[i]) );
				 ++ i;
				object obj = ((object) (new global::haxe.lang.DynamicObject(new int[]{}, new object[]{}, new int[]{}, new double[]{})) );
				string globalKey = "";
				int fieldIndex = 0;
				// Fields are visited in whatever order Reflect.fields returns. This matters only
				// when several plain columns are non-empty and the row key must be chosen.
				global::haxe.root.Array<object> arr = global::haxe.root.Reflect.fields(((object) (docEntry) ));
				int l = ((global::haxe.root.Array<object>) (arr) ).length;
				while ((fieldIndex < l)) {
					object f = ((object) (arr[fieldIndex]) );
					 ++ fieldIndex;
					string fieldName = global::haxe.lang.Runtime.toString(f);
					// A column is processed only if its name contains gsx and does not contain
					// ignorefield, so the ignorefield marker can sit anywhere in the header.
					if ((((global::haxe.lang.StringExt.indexOf(((string) (fieldName) ), ((string) ("gsx") ), ((object) (default(double)) ))) != -1) && ((global::haxe.lang.StringExt.indexOf(((string) (fieldName) ), ((string) ("ignorefield") ), ((object) (default(double)) ))) == -1))) {
						// Replace strips every gsx_ occurrence, not only the leading one.
						string columnName = ((string) (global::haxe.root.StringTools.replace(((string) (fieldName) ), "gsx_", "")) );
						string content = "";
						if (columnName.StartsWith("int-")) {
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "int-", "")) ), global::haxe.root.Std.parseInt(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) )));
						}
						else if (columnName.StartsWith("bool-")) {
							string finalContent = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.callField(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true), "toLowerCase", 946097238, default(global::haxe.root.Array<object>)))) );
							bool tempBool = false;
							// Lowercasing first makes TRUE, Verdadero and SI count as true. Any
							// other text, including an empty cell, gives false.
							if ((((string.Equals(((string) (finalContent) ), "true")) || (string.Equals(((string) (finalContent) ), "verdadero"))) || (string.Equals(((string) (finalContent) ), "si")))) {
								tempBool = true;
							}
							else if (string.Equals(((string) (finalContent) ), "sí")) {
								tempBool = true;
							}
							
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "bool-", "")) ), ((bool) (tempBool) ));
						}
						else if (columnName.StartsWith("date-")) {
							string date = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) );
							// Positions assume the layout DD/MM/YYYY hh:mm:ss. Characters 6-9 give
							// the year, 3-4 the month, 0-1 the day and 11-18 the time. These are
							// rearranged to YYYY-MM-DD hh:mm:ss for Date.fromString.
							global::haxe.root.Date d = global::haxe.root.Date.fromString(((string) (global::haxe.lang.StringExt.substr(date, 6, ((object) (4) )) + "-" + global::haxe.lang.StringExt.substr(date, 3, ((object) (2) )) + "-" + global::haxe.lang.StringExt.substr(date, 0, ((object) (2) )) + " " + global::haxe.lang.StringExt.substr(date, 11, ((object) (8) )))));
							// The local time is shifted to UTC and Date.epochTicks is subtracted.
							// The tick count is then divided by 10,000 for milliseconds and by
							// 1,000 for seconds. The int cast truncates, so 15,000,000 ticks give
							// 1 second.
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "date-", "")) ), (object) ((int) ((global::System.TimeZone.CurrentTimeZone.ToUniversalTime(d.date).Ticks - global::haxe.root.Date.epochTicks) / 10000.0 / 1000.0)));
						}
						else if (columnName.StartsWith("float-")) {
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "float-", "")) ), ((double) (global::haxe.root.Std.parseFloat(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) ))) ));
						}
						else if (columnName.StartsWith("list-")) {
							string @params = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) );
							// An empty cell leaves the field unset, unlike the other typed
							// columns.
							if (!(string.Equals(((string) (@params) ), ""))) {
								global::haxe.root.Array<string> p = ((global::haxe.root.Array<string>) (global::haxe.lang.StringExt.split(((string) (@params) ), ",")) );
								global::haxe.root.Array<object> pa = new global::haxe.root.Array<object>();
								int listIndex = 0;
								while ((listIndex < ((global::haxe.root.Array<string>) (p) ).length)) {
									string q = ((string) (((global::haxe.root.Array<string>) (p) )[listIndex]) );
									 ++ listIndex;
									// Array.insert appends when the position is past the end, so
									// this index keeps the pieces in cell order. Each piece is
									// trimmed, so " a, b" gives ["a", "b"].
									int insertPosition = 100000;
									pa.insert(insertPosition, ((object) (global::haxe.lang.Runtime.toString(q).Trim()) ));
								}
								
								global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "list-", "")) ), ((object) (pa) ));
							}
							
						}
						else if (columnName.StartsWith("listfloat-")) {
							// There is no empty check or trim here, so a blank cell still yields a
							// one-element list parsed from the empty string.
							global::haxe.root.Array<string> p1 = ((global::haxe.root.Array<string>) (global::haxe.lang.StringExt.split(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) ), ",")) );
							global::haxe.root.Array<double?> pa1 = new global::haxe.root.Array<double?>();
							int floatIndex = 0;
							while ((floatIndex < ((global::haxe.root.Array<string>) (p1) ).length)) {
								string q1 = ((string) (((global::haxe.root.Array<string>) (p1) )[floatIndex]) );
								 ++ floatIndex;
								pa1.push(global::haxe.root.Std.parseFloat(((string) (q1) )));
							}
							
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "listfloat-", "")) ), ((object) (pa1) ));
						}
						else if (columnName.StartsWith("matrixfloat-")) {
							// Rows are split on ],[ and then stripped of every bracket. So
							// [1,2],[3,4] splits into the pieces [1,2 and 3,4], which become [[1,
							// 2], [3, 4]].
							global::haxe.root.Array<string> p2 = ((global::haxe.root.Array<string>) (global::haxe.lang.StringExt.split(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) ), "],[")) );
							global::haxe.root.Array<object> pa2 = new global::haxe.root.Array<object>();
							int rowIndex = 0;
							while ((rowIndex < ((global::haxe.root.Array<string>) (p2) ).length)) {
								string q2 = ((string) (((global::haxe.root.Array<string>) (p2) )[rowIndex]) );
								 ++ rowIndex;
								global::haxe.root.Array<string> arr1 = ((global::haxe.root.Array<string>) (global::haxe.lang.StringExt.split(((string) (global::haxe.root.StringTools.replace(((string) (global::haxe.root.StringTools.replace(((string) (q2) ), "[", "")) ), "]", "")) ), ",")) );
								global::haxe.root.Array<double?> rowValues = new global::haxe.root.Array<double?>();
								int columnIndex = 0;
								while ((columnIndex < ((global::haxe.root.Array<string>) (arr1) ).length)) {
									string q3 = ((string) (((global::haxe.root.Array<string>) (arr1) )[columnIndex]) );
									 ++ columnIndex;
									rowValues.push(global::haxe.root.Std.parseFloat(((string) (q3) )));
								}
								
								pa2.push(rowValues);
							}
							
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "matrixfloat-", "")) ), ((object) (pa2) ));
						}
						else if (columnName.StartsWith("listint-")) {
							global::haxe.root.Array<string> p3 = ((global::haxe.root.Array<string>) (global::haxe.lang.StringExt.split(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) ), ",")) );
							global::haxe.root.Array<object> pa3 = new global::haxe.root.Array<object>();
							int intIndex = 0;
							while ((intIndex < ((global::haxe.root.Array<string>) (p3) ).length)) {
								string q4 = ((string) (((global::haxe.root.Array<string>) (p3) )[intIndex]) );
								 ++ intIndex;
								// Each piece goes through Std.parseFloat, so 2.5 keeps its
								// fraction in this list.
								pa3.push(((object) (global::haxe.root.Std.parseFloat(((string) (q4) ))) ));
							}
							
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "listint-", "")) ), ((object) (pa3) ));
						}
						else if (columnName.StartsWith("calc-")) {
							global::haxe.root.Array<string> p4 = ((global::haxe.root.Array<string>) (global::haxe.lang.StringExt.split(((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) ), ",")) );
							// The cell holds a spreadsheet ID and a sheet number separated by a
							// comma, and only the first two pieces are used. The nested
							// ParseSheetToObject call blocks this callback until that sheet's own
							// callback has run.
							global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "calc-", "")) ), ((object) (global::zaltanix.genericparser.GenericParser.ParseSheetToObject(((string) (global::haxe.lang.Runtime.toString(((global::haxe.root.Array<string>) (p4) )[0])) ), global::haxe.lang.Runtime.toInt(global::haxe.root.Std.parseInt(((string) (global::haxe.lang.Runtime.toString(((global::haxe.root.Array<string>) (p4) )[1])) ))))) ));
						}
						else {
							if (columnName.StartsWith("key-")) {
								// Both branches store the cell's _t value as the parser produced
								// it, not a converted string.
								global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (global::haxe.root.StringTools.replace(((string) (columnName) ), "key-", "")) ), ((object) (global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true)) ));
							}
							else {
								global::haxe.root.Reflect.setField(((object) (obj) ), ((string) (columnName) ), ((object) (global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true)) ));
							}
							
							// Only key- and plain columns set content, so typed columns can never
							// supply the row key.
							content = ((string) (global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(global::haxe.root.Reflect.field(((object) (docEntry) ), fieldName), "_t", 21301, true))) );
						}
						
						// A key- column always replaces the key, even with an empty value.
						// Otherwise the first non-empty plain column wins. With a plain name of
						// sword and a key-id of 42, the key is 42 in either visiting order.
						if (((columnName.StartsWith("key-")) || ((string.Equals(((string) (globalKey) ), "")) && ( !(string.Equals(((string) (content) ), "")))))) {
							globalKey = ((string) (content) );
						}
						
					}
					
				}
				
				// Rows with the same key overwrite earlier ones. Rows that never get a key are all
				// stored under the empty string, so only the last of them survives.
				this.all.@set(((string) (globalKey) ), ((object) (obj) ));
			}
			
			((bool[]) (this.completed) )[0] = true;
			return default(object);
		}
		
		
		/// <summary>
		/// The same array ParseSheetToObject polls; it is set only after every row is stored.
		/// </summary>
		public bool[] completed;
		
		/// <summary>
		/// The map returned by ParseSheetToObject, filled in place by this callback.
		/// </summary>
		public global::haxe.ds.StringMap all;
		
	}
}
