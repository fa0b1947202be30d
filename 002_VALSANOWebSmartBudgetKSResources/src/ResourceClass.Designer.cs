namespace VALSANO.Web.SmartBudget.KSResources {
    public sealed class ResourceClass {
        private ResourceClass() {
        }
    }
}
