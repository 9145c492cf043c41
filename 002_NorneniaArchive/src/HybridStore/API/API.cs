namespace HybridStore.API
{
    /// <summary>
    /// Names shared by the HybridStore service and its clients.
    /// </summary>
    public static class API
    {
        /// <summary>
        /// XML namespace of the bindings; the service keeps WCF's default one (its actions are
        /// http://tempuri.org/IHybridStoreConfig/...).
        /// </summary>
        public const string Namespace = "http://tempuri.org/";
    }
}
