/*
 * Holds the outcome of one operation: a time value, a success flag, a message and an error code.
 * It has no logic of its own. A new instance keeps the defaults 0, false, null and 0 until its
 * fields are set directly or through the __hx_ accessors below. Those accessors let dynamic code
 * read and write each field by name.
 */
namespace zaltanix.records {
	public class OperationRecord : global::haxe.lang.HxObject {
		
		public OperationRecord(global::haxe.lang.EmptyObject empty) {
		}
		
		
		public OperationRecord() {
			global::zaltanix.records.OperationRecord.__hx_ctor_zaltanix_records_OperationRecord(this);
		}
		
		
		public static void __hx_ctor_zaltanix_records_OperationRecord(global::zaltanix.records.OperationRecord __hx_this) {
		}
		
		
		public int time;
		
		public bool success;
		
		public string message;
		
		public int errorCode;
		
		public override double __hx_setField_f(string field, int hash, double value, bool handleProperties) {
			switch (hash) {
				case 1291635725:
				{
					// The cast truncates, so a double of 3.7 stores 3; only time and errorCode
					// take this numeric path.
					this.time = ((int) (value) );
					return value;
				}
				
				
				case 1747791125:
				{
					this.errorCode = ((int) (value) );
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
					case 1291635725:
					{
						this.time = global::haxe.lang.Runtime.toInt(value);
						return value;
					}
					
					
					case 1747791125:
					{
						this.errorCode = global::haxe.lang.Runtime.toInt(value);
						return value;
					}
					
					
					// message and success arrive only as objects and are converted with
					// Runtime.toString and Runtime.toBool.
					case 437335495:
					{
						this.message = global::haxe.lang.Runtime.toString(value);
						return value;
					}
					
					
					case 944645571:
					{
						this.success = global::haxe.lang.Runtime.toBool(value);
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
				case 1291635725:
				{
					return this.time;
				}
				
				
				case 1747791125:
				{
					return this.errorCode;
				}
				
				
				case 437335495:
				{
					return this.message;
				}
				
				
				case 944645571:
				{
					return this.success;
				}
				
				
				default:
				{
					return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// Returns the two int fields widened to double. Other names, message and success included,
		/// go to the base class.
		/// </summary>
		public override double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties) {
			switch (hash) {
				case 1291635725:
				{
					return ((double) (this.time) );
				}
				
				
				case 1747791125:
				{
					return ((double) (this.errorCode) );
				}
				
				
				default:
				{
					return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
				}
				
			}
			
		}
		
		
		/// <summary>
		/// These four names are pushed before the base call, so they come before any inherited
		/// ones.
		/// </summary>
		public override void __hx_getFields(global::haxe.root.Array<object> baseArr) {
			baseArr.push("errorCode");
			baseArr.push("message");
			baseArr.push("success");
			baseArr.push("time");
			base.__hx_getFields(baseArr);
		}
		
	}
}
