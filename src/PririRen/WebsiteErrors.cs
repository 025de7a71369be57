namespace PririRen
{
    /// <summary>
    /// Error shown on the startup panel; anything but NoError also shows the learn-more link.
    /// </summary>
    public enum WebsiteErrors
    {
        NoError,
        NoRouter,
        NoNetwork,
        ParentalControlNotEnabled,
        NoDefaultDeviceId,
        FailedToDisableParentalControls,
        NoUserAccountsConfigured,
        FailedDownloadUserAccounts,
        Unknown
    }
}
