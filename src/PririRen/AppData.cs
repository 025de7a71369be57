/*
 * Holds the program's shared settings and runtime state in one lazily created AppData reached
 * through Instance. Creating it loads a per-user binary settings file into a PersistedData object.
 * Saving writes a version integer and then that object, and loading reads them back in the same
 * order through a binder that admits only the expected types. Router credentials stay
 * XOR-transformed inside the persisted object, and TryAuthenticate hands them to a RouterControl,
 * falling back to built-in defaults.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PririRen
{
/// <summary>
/// Everything written to the settings file; the two router fields hold the XOR-transformed text,
/// not the plain values.
/// </summary>
[Serializable]
class PersistedData
{
	public String RouterUserName;
	public String RouterPassword;

	public Guid UniqueId;
	public DateTime LastAutoUpdateCheck;
	/// <summary>
	/// Assigns a fresh Guid only when none was loaded, so an id read from the settings file stays
	/// the same across runs.
	/// </summary>
	public void GenUniqueIdIfNotExists()
	{
		if (UniqueId == Guid.Empty)
		{
			UniqueId = Guid.NewGuid();
		}
	}
}

// only lets the settings file produce the types it is expected to hold
sealed class PersistedDataBinder : SerializationBinder
{
	/// <summary>
	/// Matching uses the full type name only and ignores the assembly name; any other type makes
	/// Deserialize throw, and LoadSettings swallows that.
	/// </summary>
	public override Type BindToType(String assemblyName, String typeName)
	{
		if (typeName == typeof(PersistedData).FullName)
			return typeof(PersistedData);
		if (typeName == typeof(int).FullName)
			return typeof(int);
		if (typeName == typeof(Guid).FullName)
			return typeof(Guid);
		if (typeName == typeof(DateTime).FullName)
			return typeof(DateTime);
		if (typeName == typeof(String).FullName)
			return typeof(String);
		throw new SerializationException("Unexpected type in settings file: " + typeName);
	}
}

class AppData
{
	public static String DEFAULT_ROUTER_USER_NAME = "admin";

	public static String WEBSITE_ACCOUNT_URL_PRODUCTION = "http://portal.example/account/account.php?device_id=";
	public static String WEBSITE_ACCOUNT_URL_DEV = "http://portal-dev.example/account/account.php?device_id=";

	public static String WEBSITE_API_URL_PRODUCTION = "https://api.example/v1/";
	public static String WEBSITE_API_URL_DEV = "http://api-dev.example/v1/";

	public static String WEBSITE_LEARN_MORE_URL = "http://portal.example/support/switch/windows";

	public static String AUTO_UPDATE_BASE_URL = "https://updates.example/upgrade/windows/userutility/";

	public static String ROUTER_AUTH_URL = "http://router.example/";
	public static String ROUTER_LOGIN = "router.example";

	// an appSettings entry of the same name in the program's config file replaces each address
	static AppData()
	{
		ROUTER_LOGIN = Setting("ROUTER_LOGIN", ROUTER_LOGIN);
		ROUTER_AUTH_URL = Setting("ROUTER_AUTH_URL", ROUTER_AUTH_URL);
		WEBSITE_API_URL_PRODUCTION = Setting("WEBSITE_API_URL_PRODUCTION", WEBSITE_API_URL_PRODUCTION);
		WEBSITE_API_URL_DEV = Setting("WEBSITE_API_URL_DEV", WEBSITE_API_URL_DEV);
		AUTO_UPDATE_BASE_URL = Setting("AUTO_UPDATE_BASE_URL", AUTO_UPDATE_BASE_URL);
	}

	/// <summary>
	/// A key present in config wins, otherwise the built-in default is kept; an empty string in
	/// config still replaces the default.
	/// </summary>
	static String Setting(String name, String value)
	{
		return ConfigurationManager.AppSettings[name] ?? value;
	}

	public String WebsiteAccountUrl()
	{
		if (UseDev)
			return WEBSITE_ACCOUNT_URL_DEV;

		return WEBSITE_ACCOUNT_URL_PRODUCTION;
	}

	// directory where persistent application data is stored
	private static String APP_DATA_DIR = "Zentavel Live Parental Controls";
	private static String APP_DATA_SUBDIR = "User Utility";

	/// <summary>
	/// Appends two fixed subfolders to the per-user ApplicationData folder and creates them on
	/// first use, so callers can write there at once.
	/// </summary>
	public static String GetUserDataPath()
	{
		String dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
		dir = Path.Combine(dir,APP_DATA_DIR);
		dir = Path.Combine(dir,APP_DATA_SUBDIR);
		if (!Directory.Exists(dir))
			Directory.CreateDirectory(dir);
		return dir;
	}

	private String GetSettingsPath()
	{
		String dir = GetUserDataPath();
		dir = Path.Combine(dir,"settings.dat");
		return dir;
	}

	public static String GetLogPath()
	{
		return Path.Combine(GetUserDataPath(),"log.txt");
	}

	public void SaveSettings()
	{
		String settingsPath = GetSettingsPath();
		Stream stream = null;
		try
		{
			IFormatter formatter = new BinaryFormatter();
			stream = new FileStream(settingsPath, FileMode.Create, FileAccess.Write, FileShare.None);
			// The version integer goes first and the data object second, and LoadSettings reads
			// them in that order, so both methods must change together. Any write error is
			// swallowed and the settings are then simply not saved.
			formatter.Serialize(stream, SETTINGS_VERSION);
			formatter.Serialize(stream, persistedData);
		}
		catch { }
		finally
		{
			if (stream != null) stream.Close();
		}
	}

	private void LoadSettings()
	{
		String settingsPath = GetSettingsPath();
		Stream stream = null;
		try
		{
			IFormatter formatter = new BinaryFormatter();
			formatter.Binder = new PersistedDataBinder();
			stream = new FileStream(settingsPath, FileMode.Open, FileAccess.Read, FileShare.None);
			int settingsVersion = (int)formatter.Deserialize(stream);
			persistedData = (PersistedData)formatter.Deserialize(stream);
		}
		catch { }
		finally
		{
			if (stream != null) stream.Close();
		}
		// A missing or unreadable file leaves persistedData as the empty object from its field
		// initializer, so a new unique id is generated here.
		persistedData.GenUniqueIdIfNotExists();
	}

	private const int SETTINGS_VERSION = 1;

	AppData()
	{
		LoadSettings();
	}

	~AppData()
	{
		SaveSettings();
	}

	public String DefaultRouterPassword()
	{
		if (SimulateNonDefaultRouterPassword)
			return "badpassword";
		return "password";
	}

	static AppData instance = null;
	static public AppData Instance
	{
		get {
			// Created on first access, and the constructor loads settings, so that first call
			// reads the disk.
			if (instance == null)
				instance = new AppData();
			return instance; }
	}

	public State State 
	{
		get {
			// Logged-in state comes only from UserName being set; assigning LoggedIn changes
			// nothing, while LoggedOut clears UserName.
			if (UserName == null)
				return State.LoggedOut;
			return State.LoggedIn;
		}
		set {
			if (value == State.LoggedOut)
			{
				UserName = null;
			}
		}
	}

	// use simple xor to make it bit harder to understand what's in the file we
	// serialize user name and password to
	static public String XorString(String s)
	{
		if (s == null)
			return null;
		char[] c = new char[s.Length];
		for (int i=0; i<s.Length; i++)
		{
			int cv = s[i];
			cv = cv ^ (204 + i);
			c[i] = (char)cv;
		}
		return new String(c);
	}

	public String RouterUserName {
		get {
			return XorString(persistedData.RouterUserName);
		}
		set {
			persistedData.RouterUserName = XorString(value);
		}
	}

	public String RouterPassword {
		get {
			return XorString(persistedData.RouterPassword);
		}
		set {
			persistedData.RouterPassword = XorString(value);
		}
	}

	public String ParentDeviceId;
	public String MyChildDeviceId;
	public String MacAddress;

	public String UserName;		// this will be Name, not loginName, so for display
	public bool UseDev;
	public bool UseOldAuth;
	public bool TestAutoUpdate;
	public ForcedFailureType ForcedFailure = ForcedFailureType.NoForcedFailure;

	public bool DisableParentalControlsMode;
	public String UniqueId {
		get { return persistedData.UniqueId.ToString(); }
	}
	public DateTime LastAutoUpdateCheck {
		get { return persistedData.LastAutoUpdateCheck; }
		set {
			persistedData.LastAutoUpdateCheck = value;
			SaveSettings();
		}
	}
	public bool SimulateNonDefaultRouterPassword;

	public String[] AccountNames;

	System.Windows.Forms.ApplicationContext applicationContext;

	public ApplicationContext ApplicationContext
	{
		get { return applicationContext; }
		set { applicationContext = value; }
	}

	public FormMain FormMainInstance {
		get {
			// ApplicationContext must be set first with a FormMain as its main form, otherwise
			// this throws.
			return (FormMain)applicationContext.MainForm;
		}
	}

	public String AccountLoginUrl {
		get { 
			// The account address ends in a query parameter, so the parent device id becomes its
			// value; UseDev picks the dev or production address.
			return WebsiteAccountUrl() + ParentDeviceId; }
	}

	private PersistedData persistedData = new PersistedData();

	public int TryAuthenticate(RouterControl routerControl)
	{
		// With UseOldAuth the router is not contacted and 0, the success code here, is returned.
		if (UseOldAuth)
			return 0;

		int authRes;
		
		// Stored credentials are tried only when both are set. A nonzero result or a missing value
		// falls through to the default pair, whose result is returned as is.
		String userName = Instance.RouterUserName;
		String pass = Instance.RouterPassword;
		if ((userName != null) && (pass != null))
		{
			authRes = routerControl.Authenticate(userName, pass);
			if (authRes == 0)
			{
				GlobalLogger.Log("Authenticated ok");
				return authRes;
			}
		}

		GlobalLogger.Log("Authentication failed");

		userName = DEFAULT_ROUTER_USER_NAME;
		pass = DefaultRouterPassword();

		authRes = routerControl.Authenticate(userName, pass);

		return authRes;
	}
}
}
