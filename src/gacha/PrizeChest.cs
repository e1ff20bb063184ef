/*
 * Holds one prize slot read from a dynamic definition object. The constructor copies five named
 * fields out of def and converts each one through the Haxe runtime. The reflective overrides let
 * that runtime read and write the same members by name hash. Each case uses the same hash that the
 * constructor passes to getField, so a field set later by name lands in the member the constructor
 * filled. Any other hash goes to the base object.
 */
using System;

namespace zaltanix.gacha {
	/// <summary>
	/// One prize slot of a chest: the category it draws from, its quantity, forced quantity,
	/// probability and highlight mark.
	/// </summary>
	public class PrizeChest : global::haxe.lang.HxObject {
		
		/// <summary>
		/// Creates an instance without reading any definition, so every field keeps its default:
		/// null strings, 0, 0.0 and false.
		/// </summary>
		public PrizeChest(global::haxe.lang.EmptyObject empty) {
		}
		
		
		/// <summary>
		/// Hands the work to the static constructor body, which fills the fields from def.
		/// </summary>
		public PrizeChest(object def) {
			global::zaltanix.gacha.PrizeChest.__hx_ctor_zaltanix_gacha_PrizeChest(this, def);
		}
		
		
		public static void __hx_ctor_zaltanix_gacha_PrizeChest(global::zaltanix.gacha.PrizeChest __hx_this, object def) {
			__hx_this.category = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(def, "category", 762063614, false));
			__hx_this.qty = global::haxe.lang.Runtime.toInt(global::haxe.lang.Runtime.getField(def, "qty", 5645366, false));
			// force_qty is converted to a string, unlike qty, which is converted to an int.
			__hx_this.force_qty = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(def, "force_qty", 1502407842, false));
			__hx_this.probability = global::haxe.lang.Runtime.toDouble(global::haxe.lang.Runtime.getField(def, "probability", 198567605, false));
			__hx_this.hightlight = global::haxe.lang.Runtime.toBool(global::haxe.lang.Runtime.getField(def, "hightlight", 1638619332, false));
		}
		
		
		public bool hightlight;
		
		public double probability;
		
		public string force_qty;
		
		public int qty;
		
		public string category;
		
		/// <summary>
		/// Handles numeric writes for probability and qty only. qty truncates the double, so 2.9 is
		/// stored as 2. Any other field goes to the base class.
		/// </summary>
		public override double __hx_setField_f(string field, int hash, double value, bool handleProperties) {
			switch (hash) {
				case 198567605:
				{
					this.probability = ((double) (value) );
					return value;
				}
				
				
				case 5645366:
				{
					this.qty = ((int) (value) );
					return value;
				}
				
				
				default:
				{
					return base.__hx_setField_f(field, hash, value, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Converts the value to the member's type but returns the value as given, not the
		/// converted one.
		/// </summary>
		public override object __hx_setField(string field, int hash, object value, bool handleProperties) {
			switch (hash) {
				case 1638619332:
				{
					this.hightlight = global::haxe.lang.Runtime.toBool(value);
					return value;
				}
				
				
				case 198567605:
				{
					this.probability = global::haxe.lang.Runtime.toDouble(value);
					return value;
				}
				
				
				case 1502407842:
				{
					this.force_qty = global::haxe.lang.Runtime.toString(value);
					return value;
				}
				
				
				case 5645366:
				{
					this.qty = global::haxe.lang.Runtime.toInt(value);
					return value;
				}
				
				
				case 762063614:
				{
					this.category = global::haxe.lang.Runtime.toString(value);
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
				case 1638619332:
				{
					return this.hightlight;
				}
				
				
				case 198567605:
				{
					return this.probability;
				}
				
				
				case 1502407842:
				{
					return this.force_qty;
				}
				
				
				case 5645366:
				{
					return this.qty;
				}
				
				
				case 762063614:
				{
					return this.category;
				}
				
				
				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Adds these five names before the base class adds its own, so this class's fields come
		/// first in the list.
		/// </summary>
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr) {
			baseArr.push("hightlight");
			baseArr.push("probability");
			baseArr.push("force_qty");
			baseArr.push("qty");
			baseArr.push("category");
			base.__hx_getFields(baseArr);
		}
		
	}
}
