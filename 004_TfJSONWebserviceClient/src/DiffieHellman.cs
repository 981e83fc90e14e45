/*
 * Does a Diffie-Hellman key agreement with BouncyCastle. It takes a fixed 2048-bit group, makes a
 * key pair on it, turns the group and keys into decimal strings for sending, and combines the
 * peer's public key with our own private key into a shared secret. Both sides must use the same
 * group, or their secrets will not match.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Math;

namespace TfJSONWebserviceClient
{
    public class DiffieHellman
    {

        public static DHParameters GenerateParameters()
        {
            // A new 2048-bit group takes minutes to generate, so the standard one of RFC 7919 is used.
            return DHStandardGroups.rfc7919_ffdhe2048;
        }

        public static AsymmetricCipherKeyPair GenerateKeys(DHParameters parameters)
        {
            DHKeyPairGenerator generator = new DHKeyPairGenerator();
            // Each call creates a fresh SecureRandom, so each call yields a new key pair.
            generator.Init(new DHKeyGenerationParameters(new SecureRandom(), parameters));

            return generator.GenerateKeyPair();
        }

        public static string GetG(DHParameters parameters)
        {
            return parameters.G.ToString();
        }

        public static string GetP(DHParameters parameters)
        {
            return parameters.P.ToString();
        }

        public static string GetPublicKey(AsymmetricCipherKeyPair keyPair)
        {
            // Returns the decimal digits of Y; a pair whose public half is not a DH key throws
            // instead.
            DHPublicKeyParameters pub = keyPair.Public as DHPublicKeyParameters;

            if (pub != null)
            {
                return pub.Y.ToString();
            }
            else
            {
                throw new System.NullReferenceException("The key pair provided is not a valid DH keypair.");
            }
        }

        public static string GetPrivateKey(AsymmetricCipherKeyPair keyPair)
        {
            DHPrivateKeyParameters priv = keyPair.Private as DHPrivateKeyParameters;
            if (priv != null)
            {
                return priv.X.ToString();
            }
            else
            {
                throw new System.NullReferenceException("The key pair provided is not a valid DH keypair.");
            }
        }

        public static BigInteger ComputeSharedSecret(DHPublicKeyParameters pubKey, AsymmetricKeyParameter privateKey)
        {
            IBasicAgreement agreement = AgreementUtilities.GetBasicAgreement("DH");
            agreement.Init(privateKey);

            // The result is the peer's Y raised to our own X modulo P, which is the same number on
            // both sides.
            return agreement.CalculateAgreement(pubKey);
        }
    }
}
