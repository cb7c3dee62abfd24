using System.Security.Cryptography;

using LORMELIN.PluginDog;
using Xunit;

namespace LORMELIN.Tests
{
    public class DogDataTests
    {
        [Fact]
        public void SignatureHoldsUntilDataChanges()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var dogData = new DogData { data = "customer", netRSAPrivateKey = "net", dogRSAPublicKey = rsa.ToXmlString(false) };
                dogData.UpdateRandomInfo();
                // Signs with the private key; CheckSignature verifies against dogRSAPublicKey.
                dogData.Signature(rsa.ToXmlString(true));
                Assert.True(dogData.CheckSignature());

                // Any change to data after signing breaks the signature.
                dogData.data = "changed";
                Assert.False(dogData.CheckSignature());
            }
        }

        [Fact]
        public void CiphertextRoundTripKeepsData()
        {
            var dogData = new DogData { data = "customer", netRSAPrivateKey = "net", dogRSAPublicKey = "dog", hasWatermark = true, userSystemOnLine = true };
            dogData.UpdateRandomInfo();

            var copy = DogData.FromCiphertext(dogData.ToCiphertext());

            Assert.Equal("customer", copy.data);
            Assert.Equal("net", copy.netRSAPrivateKey);
            Assert.Equal("dog", copy.dogRSAPublicKey);
            Assert.Equal(dogData.otherinfo, copy.otherinfo);
            Assert.True(copy.hasWatermark);
            Assert.True(copy.userSystemOnLine);
            // Text that is not ciphertext gives null rather than an exception.
            Assert.Null(DogData.FromCiphertext("no ciphertext"));
        }
    }
}
