namespace PririRen
{
    /// <summary>
    /// Outcome of finding the router and checking its parental controls.
    /// </summary>
    public enum RouterErrors
    {
        NoError,
        NoNetwork,
        NoRouter,
        InvalidRouterPassword,
        Unknown,
        ParentalControlNotEnabled,
        NoDefaultDeviceId
    }
}
