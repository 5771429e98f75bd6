namespace Views
{
    /// <summary>
    /// The product editions the licence client is asked about.
    /// </summary>
    enum LicenseEdition
    {
        Product,
        Upgrade,
        StandaloneProduct,
        StandaloneUpgrade
    }
}
