// Stand-in for the ad service: only the flags the shop reads and sets. No ad is ever shown.
public static class Ads
{
	public static bool will_show = false;
	public static bool is_showing = false;
}
