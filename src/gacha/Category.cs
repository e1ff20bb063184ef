/*
 * Holds a pool of PrizeCategory objects built from a raw array, picks one at random and can drop
 * every entry whose json text equals a given string. The constructor wraps each raw element in
 * input order. GetRandomPrize and RemoveJsonFromPrizes both work on the same prizes list, so a
 * removal changes the pool that later draws choose from. The __hx_ overrides let dynamic code
 * reach prizes and both methods by name.
 */
using System;

namespace zaltanix.gacha {
	public class Category : global::haxe.lang.HxObject {
		
		public Category(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public Category(global::haxe.root.Array<object> prizeArray) {
			global::zaltanix.gacha.Category.__hx_ctor_zaltanix_gacha_Category(this, prizeArray);
		}
		
		
		/// <summary>
		/// Builds a new list before the loop, so the Category does not keep the caller's array, and
		/// each wrapped element keeps its input order.
		/// </summary>
		public static void __hx_ctor_zaltanix_gacha_Category(global::zaltanix.gacha.Category __hx_this, global::haxe.root.Array<object> prizeArray) {
			__hx_this.prizes = new global::haxe.root.Array<object>();
			int i = 0;
			while ((i < ((global::haxe.root.Array<object>) (prizeArray) ).length)) {
				object prize = ((object) (((global::haxe.root.Array<object>) (prizeArray) )[i]) );
				 ++ i;
				__hx_this.prizes.insert(__hx_this.prizes.length, ((global::zaltanix.gacha.PrizeCategory) (new global::zaltanix.gacha.PrizeCategory(((object) (prize) ))) ));
			}
			
		}
		
		
		public virtual global::zaltanix.gacha.PrizeCategory GetRandomPrize() {
			// Std.random(n) yields an int from 0 to n-1, so with three prizes the indices 0, 1 and
			// 2 are equally likely.
			int random = global::haxe.root.Std.random(this.prizes.length);
			return ((global::zaltanix.gacha.PrizeCategory) (this.prizes.__get(random)) );
		}
		
		
		public virtual void RemoveJsonFromPrizes(string json) {
			global::haxe.root.Array<object> newPrizesArray = new global::haxe.root.Array<object>();
			// Popping from the end and inserting each kept entry at index 0 rebuilds the list in
			// its original order. For [A, B, C] minus B, C is popped into [C], B is skipped, and A
			// goes in front to give [A, C]. Every match is dropped, not just the first, and the
			// old array is left empty.
			while ((this.prizes.length > 0)) {
				global::zaltanix.gacha.PrizeCategory p = ((global::zaltanix.gacha.PrizeCategory) (this.prizes.pop()) );
				if ( !(string.Equals(((string) (p.json) ), ((string) (json) ))) ) {
					int pos = 0;
					object val = ((object) (((global::zaltanix.gacha.PrizeCategory) (p) )) );
					newPrizesArray.insert(pos, ((global::zaltanix.gacha.PrizeCategory) (val) ));
				}
				
			}
			
			this.prizes = newPrizesArray;
		}
		
		
		public global::haxe.root.Array<object> prizes;
		
		public override object __hx_setField(string field, int hash, object value, bool handleProperties) {
			if (hash == 829087137) {
				this.prizes = ((global::haxe.root.Array<object>) (value) );
				return value;
			}
			
			return base.__hx_setField(field, hash, value, handleProperties);
		}
		
		
		public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
			switch (hash) {
				case 1695837369:
				{
					return new global::haxe.lang.Closure(this, "GetRandomPrize", 1695837369);
				}
				
				
				case 1722316407:
				{
					return new global::haxe.lang.Closure(this, "RemoveJsonFromPrizes", 1722316407);
				}
				
				
				case 829087137:
				{
					return this.prizes;
				}
				
				
				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		public override object __hx_invokeField(string field, int hash, global::haxe.root.Array<object> dynargs) {
			if (hash == 1695837369) {
				return ((object) (this.GetRandomPrize()) );
			}
			else if (hash == 1722316407) {
				// RemoveJsonFromPrizes returns nothing, so this branch falls through to the null
				// return below.
				this.RemoveJsonFromPrizes(global::haxe.lang.Runtime.toString(dynargs.__get(0)));
			}
			else {
				return base.__hx_invokeField(field, hash, dynargs);
			}
			
			return default(object);
		}
		
		
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr) {
			baseArr.push("prizes");
			base.__hx_getFields(baseArr);
		}
		
	}
}
