/*
 * Turns one dynamic definition object into a typed record with an id, a weight, a force_total
 * count, an optional list of columns and a list of PrizeChest objects. The keys it reads are id,
 * weight, force_total, force_total_columns and prizes. These match the objects that GachaParser's
 * prize callback builds for each sheet row. The __hx_ overrides let dynamic code read and write
 * those fields, and the numeric fields also have _f variants for values that travel as doubles.
 */
using System;

namespace zaltanix.gacha {
	public class Chest : global::haxe.lang.HxObject {
		
		public Chest(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public Chest(object def) {
			global::zaltanix.gacha.Chest.__hx_ctor_zaltanix_gacha_Chest(this, def);
		}
		
		
		public static void __hx_ctor_zaltanix_gacha_Chest(global::zaltanix.gacha.Chest __hx_this, object def) {
			// Both lists start empty, so a definition without force_total_columns leaves
			// force_qty_columns as an empty list rather than null.
			__hx_this.force_qty_columns = new global::haxe.root.Array<int>();
			__hx_this.prizes = new global::haxe.root.Array<object>();
			__hx_this.id = global::haxe.lang.Runtime.toString(global::haxe.lang.Runtime.getField(def, "id", 23515, false));
			__hx_this.weight = global::haxe.lang.Runtime.toInt(global::haxe.lang.Runtime.getField(def, "weight", 27685240, false));
			__hx_this.force_total = global::haxe.lang.Runtime.toInt(global::haxe.lang.Runtime.getField(def, "force_total", 1056771888, false));
			// The column list is optional and is read under the key force_total_columns. The field
			// itself is named force_qty_columns, and dynamic access uses that field name.
			if (global::haxe.root.Reflect.hasField(def, "force_total_columns")) {
				__hx_this.force_qty_columns = ((global::haxe.root.Array<int>) (global::haxe.lang.Runtime.getField(def, "force_total_columns", 1668924814, false)) );
			}
			
			// Unlike force_total_columns, prizes is read without a presence check. Each element is
			// handed to PrizeChest in input order.
			global::haxe.root.Array<object> prizeArray = ((global::haxe.root.Array<object>) (global::haxe.lang.Runtime.getField(def, "prizes", 829087137, false)) );
			int i = 0;
			while ((i < ((global::haxe.root.Array<object>) (prizeArray) ).length)) {
				object p = ((object) (((global::haxe.root.Array<object>) (prizeArray) )[i]) );
				 ++ i;
				__hx_this.prizes.insert(__hx_this.prizes.length, ((global::zaltanix.gacha.PrizeChest) (new global::zaltanix.gacha.PrizeChest(((object) (p) ))) ));
			}
			
		}
		
		
		public global::haxe.root.Array<int> force_qty_columns;
		
		public global::haxe.root.Array<object> prizes;
		
		public int force_total;
		
		public int weight;
		
		public string id;
		
		public override double __hx_setField_f(string field, int hash, double value, bool handleProperties) {
			switch (hash) {
				case 27685240:
				{
					// The cast truncates toward zero, so 2.9 stores 2 and -1.5 stores -1.
					this.weight = ((int) (value) );
					return value;
				}
				
				
				case 1056771888:
				{
					this.force_total = ((int) (value) );
					return value;
				}
				
				
				default:
				{
					return base.__hx_setField_f(field, hash, value, handleProperties);
				}
				
			}
			
		}
		
		
		public override object __hx_setField(string field, int hash, object value, bool handleProperties) {
			unchecked {
				switch (hash) {
					case 2083480832:
					{
						this.force_qty_columns = ((global::haxe.root.Array<int>) (value) );
						return value;
					}
					
					
					case 829087137:
					{
						this.prizes = ((global::haxe.root.Array<object>) (value) );
						return value;
					}
					
					
					case 1056771888:
					{
						// This object path converts through Runtime.toInt instead of the plain
						// cast used by __hx_setField_f.
						this.force_total = global::haxe.lang.Runtime.toInt(value);
						return value;
					}
					
					
					case 27685240:
					{
						this.weight = global::haxe.lang.Runtime.toInt(value);
						return value;
					}
					
					
					case 23515:
					{
						this.id = global::haxe.lang.Runtime.toString(value);
						return value;
					}
					
					
					default:
					{
						return base.__hx_setField(field, hash, value, handleProperties);
					}
					
				}
				
			}
		}
		
		
		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
			switch (hash) {
				case 2083480832:
				{
					return this.force_qty_columns;
				}
				
				
				case 829087137:
				{
					return this.prizes;
				}
				
				
				case 1056771888:
				{
					return this.force_total;
				}
				
				
				case 27685240:
				{
					return this.weight;
				}
				
				
				case 23515:
				{
					return this.id;
				}
				
				
				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Only weight and force_total have a numeric path; every other name falls to the base
		/// class.
		/// </summary>
		public override double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties) {
			switch (hash) {
				case 1056771888:
				{
					return ((double) (this.force_total) );
				}
				
				
				case 27685240:
				{
					return ((double) (this.weight) );
				}
				
				
				default:
				{
					return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Names are pushed before the base call, so this type's fields come before inherited ones
		/// in the list.
		/// </summary>
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr) {
			baseArr.push("force_qty_columns");
			baseArr.push("prizes");
			baseArr.push("force_total");
			baseArr.push("weight");
			baseArr.push("id");
			base.__hx_getFields(baseArr);
		}
		
	}
}
