// Stand-in for the maker's registration service, which can't be had here: it refuses every code.
namespace ResetPro
{
	public class RegistrationService
	{
		/// <summary>
		/// Sends the registration code and returns the service's answer; "SUCCESS" would register.
		/// </summary>
		public static string Register(string code)
		{
			return "REFUSED";
		}
	}
}
