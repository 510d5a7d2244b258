/// <summary>
/// One value per build the game is made for. The code names the same build in many spellings, so
/// every other spelling is an alias of that build's value and a running build passes all of its own
/// checks. Amazon is its own build; pro and Amazon variants are told apart by Platforms.isPro and
/// Platforms.isAmazon.
/// </summary>
public enum Platform
{
	// Android, Google Play.
	Android,
	android					= Android,
	ANDROID					= Android,
	Andriod					= Android,
	Android_Native			= Android,
	MobileAndroid			= Android,
	Google					= Android,
	GOOGLE					= Android,
	GooglePlay				= Android,

	// Amazon's store and its Kindle Fire devices.
	Amazon,
	amazon					= Amazon,
	AMAZON					= Amazon,
	Kindle					= Amazon,
	KINDLE					= Amazon,
	AMAZON_XLARGE			= Amazon,

	// The iOS build for iPhone and iPod; the plain iOS spellings name it.
	iPhone,
	iphone					= iPhone,
	IPhone					= iPhone,
	IPHONE					= iPhone,
	IphoneFree				= iPhone,
	IPHONE_RETINA			= iPhone,
	IPHONE4S				= iPhone,
	iOS						= iPhone,
	IOS						= iPhone,
	IOS64					= iPhone,
	iOS_Native				= iPhone,
	MobileIos				= iPhone,
	ios_special_no_perfect_items	= iPhone,

	// The iPad build.
	iPad,
	ipad					= iPad,
	IPAD					= iPad,
	IpadFree				= iPad,

	Mac,
	MacOSX_Native			= Mac,

	Windows,
	WINDOWS_PROMO			= Windows,
	WP8						= Windows,

	FACEBOOK,

	// A free build of its own, told apart from Google Play where the code checks both.
	FREE,

	EditorAllPlatforms
}

/// <summary>
/// The build that is running: the free Google Play build for Android.
/// </summary>
public class Platforms
{
	public static readonly Platform platform = Platform.Android;
	public static readonly bool isPro = false;
	public static readonly bool isAmazon = false;
}
