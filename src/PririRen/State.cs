namespace PririRen
{
    /// <summary>
    /// Whether a user of this computer is logged in; AppData derives it from UserName.
    /// </summary>
    public enum State
    {
        LoggedIn,
        LoggedOut
    }
}
