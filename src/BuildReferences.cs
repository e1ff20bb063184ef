/*
 * Supplies a program entry point that calls cs.Boot.init and then the static main, whose body is
 * empty, so running it only performs that setup.
 */
namespace zaltanix {
    public class BuildReferences : haxe.lang.HxObject {
        static public void main() {
    }

        static public void Main() {
            unchecked {
                cs.Boot.init();
                zaltanix.BuildReferences.main();
            }
        }

        /// <summary>
        /// Builds an instance without running __hx_ctor_zaltanix_BuildReferences.
        /// </summary>
        public BuildReferences(haxe.lang.EmptyObject empty) {
        }

        public BuildReferences() {
            unchecked {
                zaltanix.BuildReferences.__hx_ctor_zaltanix_BuildReferences(this);
            }
        }

        static public void __hx_ctor_zaltanix_BuildReferences(zaltanix.BuildReferences __hx_this) {
        }
    }
}
