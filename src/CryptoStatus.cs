/*
 * Outcomes a crypto check can report: no error, validation result, verification failure.
 */
namespace SoldeTra
{
    public enum CryptoStatus
    {
        NoError,
        ValidationFailed,
        ValidationSuccess,
        VerificationFailed
    }
}
