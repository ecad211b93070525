/// <summary>
/// Banner is the zero member, so default(AdsTypes) is Banner.
/// </summary>
public enum AdsTypes
{
	Banner,
	Full,
	Rewarded
}
