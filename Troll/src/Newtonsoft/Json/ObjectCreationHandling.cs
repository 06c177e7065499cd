/*
 * Three choices, Auto 0, Reuse 1, Replace 2; zero means Auto.
 */
namespace Newtonsoft.Json
{
	public enum ObjectCreationHandling
	{
		Auto,
		Reuse,
		Replace
	}
}
