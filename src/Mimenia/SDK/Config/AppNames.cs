/*
 * Application names; Default is the only member declared here.
 */
namespace Mimenia.SDK.Config
{
	public enum AppNames
	{
		Default
	}
}
