namespace PririRen
{
    /// <summary>
    /// Failure simulated for testing with the /ff N switch; N is the number of the value.
    /// </summary>
    public enum ForcedFailureType
    {
        NoForcedFailure = -1,
        NoNetwork = 0,
        NoRouter = 1,
        InvalidPassword = 2,
        ParentalControlNotEnabled = 3,
        NoDefaultDeviceId = 4,
        NoUserAccounts = 5,
        DisablingParentalControlsFailed = 6
    }
}
