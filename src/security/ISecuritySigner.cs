/*
 * Declares signing, checking a sign against its source string, and an Md5 of a string.
 */
namespace zaltanix.security
{
    public interface ISecuritySigner
    {
        string Sign(string stringToSign);
        bool Check(string sourceString, string sign);
        string Md5(string sourceString);
    }
}
