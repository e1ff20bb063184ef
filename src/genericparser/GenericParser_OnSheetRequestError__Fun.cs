namespace zaltanix.genericparser {
	/// <summary>
	/// Error handler for the sheet requests: a failed request throws its message, so the caller
	/// does not wait for data that will never come.
	/// </summary>
	public class GenericParser_OnSheetRequestError__Fun : global::haxe.lang.Function {
		
		public GenericParser_OnSheetRequestError__Fun() : base(1, 0) {
		}
		
		
		public override object __hx_invoke1_o(double __fn_float1, object __fn_dyn1) {
			throw new global::haxe.lang.HaxeException(((__fn_dyn1 == global::haxe.lang.Runtime.undefined)) ? (global::haxe.lang.Runtime.toString(__fn_float1)) : (global::haxe.lang.Runtime.toString(__fn_dyn1)));
		}
		
	}
}
