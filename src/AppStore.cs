/// <summary>
/// Where a build is sold. 0 is the game's own web site, 1 to 5 are the stores billed through Unibill,
/// and TresDm is a store of its own.
/// </summary>
public enum AppStore
{
	WebSite,
	AppleAppStore,
	GooglePlay,
	AmazonAppstore,
	MacAppStore,
	WindowsStore,
	TresDm
}
