namespace EmailVerifierComponent
{
	/// <summary>
	/// The email verifier component: only its registration is used here.
	/// </summary>
	public class EmailVerifier
	{
		public static Common.Registration Registration;

		public EmailVerifier()
		{
			if (Registration == null)
				Registration = new Common.Registration("vendor-site.example", "EVC", "component", "SOFTWARE\\Sample Vendor Inc\\Live Email Verifier Component");
		}
	}
}
