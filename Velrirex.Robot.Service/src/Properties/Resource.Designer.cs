namespace Velrirex.Robot.Resource.Properties {
    /// <summary>
    ///   The robot service's own strings (src/Properties/Resource.resx).
    /// </summary>
    public class Resource {

        private static global::System.Resources.ResourceManager resourceMan;

        internal Resource() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Velrirex.Robot.Resource.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
