/*
 * Declares Encrypt and Decrypt calls, each taking and returning a string.
 */
namespace Bueffeln
{
    public interface ICryptoHandler
    {
        string Encrypt(string data);

        string Decrypt(string data);
    }
}
