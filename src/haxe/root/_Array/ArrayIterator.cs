/*
 * Walks an Array by index, recording its length once at construction, so hasNext and next step
 * through positions 0 to len-1 by comparing against that recorded length. The overridden __hx_
 * methods also let i, len, arr, next and hasNext be read, set or called by name, choosing a case
 * by a precomputed integer hash and passing any other hash to the base class.
 */
namespace haxe.root._Array {
    public sealed class ArrayIterator : haxe.lang.HxObject {
        public Array arr;
        /// <summary>
        /// Length recorded at construction; hasNext compares against this rather than arr.length.
        /// </summary>
        public int len;
        public int i;
        /// <summary>
        /// Leaves every field at its default, skipping the constructor body.
        /// </summary>
        public ArrayIterator(haxe.lang.EmptyObject empty) {
        }
        public ArrayIterator(Array a) {
            __hx_ctor__Array_ArrayIterator(this, a);
        }
        /// <summary>
        /// Shared constructor body: for an array of length 3, i starts at 0 and len is 3, so
        /// hasNext is true for i = 0, 1 and 2.
        /// </summary>
        public static void __hx_ctor__Array_ArrayIterator(ArrayIterator __hx_this, Array a) {
            __hx_this.arr = a;
            __hx_this.len = a.length;
            __hx_this.i = 0;
        }
        public bool hasNext() {
            return i < len;
        }
        public object next() {
            // Post-increment reads element i and then leaves i at the next position.
            return arr.__get(i++);
        }
        /// <summary>
        /// The numeric setter covers only the int fields i and len, so the hash for arr reaches the
        /// base.
        /// </summary>
        public override double __hx_setField_f(string field, int hash, double value, bool handleProperties) {
            switch (hash) {
            case 105:
                // The int cast truncates toward zero, so 2.7 sets i to 2.
                i = ((int) (value) );
                return value;
            case 5393365:
                len = ((int) (value) );
                return value;
            default:
                return base.__hx_setField_f(field, hash, value, handleProperties);
            }
        }
        public override object __hx_setField(string field, int hash, object value, bool handleProperties) {
            switch (hash) {
            case 105:
                i = ((int) (haxe.lang.Runtime.toInt(value)) );
                return value;
            case 5393365:
                len = ((int) (haxe.lang.Runtime.toInt(value)) );
                return value;
            case 4849249:
                arr = ((Array) (value) );
                return value;
            default:
                return base.__hx_setField(field, hash, value, handleProperties);
            }
        }
        /// <summary>
        /// Method names yield a Closure bound to this instance, so the result can be called later.
        /// </summary>
        public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties) {
            switch (hash) {
            case 1224901875:
                return new haxe.lang.Closure(this, "next", 1224901875);
            case 407283053:
                return new haxe.lang.Closure(this, "hasNext", 407283053);
            case 105:
                return this.i;
            case 5393365:
                return this.len;
            case 4849249:
                return this.arr;
            default:
                return base.__hx_getField(field, hash, throwErrors, isCheck, handleProperties);
            }
        }
        public override double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties) {
            switch (hash) {
            case 105:
                return ((double) (this.i) );
            case 5393365:
                return ((double) (this.len) );
            default:
                return base.__hx_getField_f(field, hash, throwErrors, handleProperties);
            }
        }
        public override object __hx_invokeField(string field, int hash, Array dynargs) {
            switch (hash) {
            case 1224901875:
                {
                    return this.next();
                }
            
            case 407283053:
                {
                    return this.hasNext();
                }
            
            default:
                {
                    return base.__hx_invokeField(field, hash, dynargs);
                }
            
            }
        }
        /// <summary>
        /// Appends this class's field names before the base adds its own.
        /// </summary>
        public override void __hx_getFields(Array baseArr) {
            baseArr.push("i");
            baseArr.push("len");
            baseArr.push("arr");
            base.__hx_getFields(baseArr);
        }
    }
}
