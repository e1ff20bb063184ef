/*
 * Holds one prize category row, its type and its json, as strings read from any object through the
 * Haxe runtime's field access. The overridden hooks let the runtime get and set these two fields
 * by name hash and list their names. Every other name goes on to the base object.
 */
using System;

namespace zaltanix.gacha {
	/// <summary>
	/// One row of a category: its type and the json of the prize it gives.
	/// </summary>
	public class PrizeCategory : global::haxe.lang.HxObject {
		
		/// <summary>
		/// Leaves json and type null.
		/// </summary>
		public PrizeCategory(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public PrizeCategory(object def) {
			global::zaltanix.gacha.PrizeCategory.__hx_ctor_zaltanix_gacha_PrizeCategory(this, def);
		}
		
		
		public static void __hx_ctor_zaltanix_gacha_PrizeCategory(global::zaltanix.gacha.PrizeCategory __hx_this, object def) {
			// Runtime.toString turns whatever def holds under each name into a string.
			__hx_this.type = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(def, "type", 1292432058, false));
			__hx_this.json = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(def, "json", 1181237800, false));
		}
		
		
		public string json;
		
		public string type;
		
		/// <summary>
		/// Matches on the hash alone, using the same number the constructor pairs with each name.
		/// Any other hash goes to the base, so a new field needs a case here, in __hx_getField and
		/// in __hx_getFields.
		/// </summary>
		public override object __hx_setField(string field, int hash, object value, bool handleProperties) {
			switch (hash) {
				case 1181237800:
				{
					this.json = global::haxe.lang.Runtime.toString(value);
					return value;
				}
				
				
				case 1292432058:
				{
					this.type = global::haxe.lang.Runtime.toString(value);
					return value;
				}
				
				
				default:
				{
					return base.__hx_setField(field, hash, value, handleProperties);
				}
				
			}
			
		}
		
		
		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
			switch (hash) {
				case 1181237800:
				{
					return this.json;
				}
				
				
				case 1292432058:
				{
					return this.type;
				}
				
				
				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr) {
			// Adds this class's names first, and the base adds its own after them.
			baseArr.push("json");
			baseArr.push("type");
			base.__hx_getFields(baseArr);
		}
		
	}
}
