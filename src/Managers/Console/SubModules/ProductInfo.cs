/*
 * Prints the product version, both as its own command and as the bare global command version.
 */
namespace MW2.Managers.Console.SubModules {

    public class ProductInfo : SubModuleBase {

        public ProductInfo() {
        }

        [Executable]
        [Help("Prints current version id")]
        public void Version() {

            this.screen.AddLine(string.Format("Product version: \t{0}", MW2.ProductInfo.VERSION), false, true);

        }

        public override bool HasCommandGlobalRewrite(string[] args) {

            // Claims the global rewrite only for version with no further arguments; anything else
            // falls back to the base decision.
            if (args[0] == "version" && args.Length == 1) {
                return true;
            }

            return base.HasCommandGlobalRewrite(args);

        }

        public override void OnCommandGlobalRewrite(string[] args) {

            if (args[0] == "version") {
                this.Version();
            }

        }

    }

}
