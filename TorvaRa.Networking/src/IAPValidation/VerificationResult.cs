namespace TorvaRa.Networking.IAPValidation
{
	// INVALID comes first, so a reply without a result counts as invalid.
	public enum VerificationResult
	{
		INVALID,
		VALID
	}
}
