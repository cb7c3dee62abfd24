using System;
using System.Security.Cryptography;
using System.Text;

using LORMELIN.PluginDog;
using Xunit;

namespace LORMELIN.Tests
{
    /// <summary>
    /// 加密狗 (替身) 测试: 同一个类中的测试依次运行, 每个测试自己准备加密狗状态
    /// </summary>
    public class DogTests
    {
        /// <summary>
        /// The first byte is DogHandle.dogType; writing this file is what makes GetLORMELINDogs
        /// find the dog.
        /// </summary>
        private static readonly byte[] exf = { DogHandle.dogType, 0x01, 0x02, 0x03 };

        private static readonly byte[] config = Encoding.UTF8.GetBytes("{\"version\":1}");

        /// <summary>
        /// Signs a fresh DogData with a throwaway 1024-bit key and writes exf, config and data to
        /// the dog. It returns the data bytes for the space checks.
        /// </summary>
        private static byte[] Provision(Sense4Dog dog, out DogData dogData)
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                dogData = new DogData { data = "customer data", netRSAPrivateKey = "net key", dogRSAPublicKey = rsa.ToXmlString(false) };
                dogData.UpdateRandomInfo();
                dogData.Signature(rsa.ToXmlString(true));
            }
            var data = Encoding.UTF8.GetBytes(dogData.ToCiphertext());
            string error = null;
            Assert.True(DogWriter.Write(dog, true, exf, config, data, ref error), error);
            return data;
        }

        [Fact]
        public void DogsAreListedWithTheirBaseInfo()
        {
            var dogs = Sense4Dog32.Dogs();
            // The stub always lists two dogs.
            Assert.Equal(2, dogs.Length);

            var info = dogs[0].GetDogBaseInfo();
            Assert.Matches("^[0-9A-F]{16}$", info.serialNumberHexString);
            Assert.NotEqual(info.serialNumberHexString, dogs[1].GetDogBaseInfo().serialNumberHexString);
            Assert.Equal(Sense4Dog.S4_LOCAL_DEVICE, info.type);
            Assert.True(info.productionDate < DateTime.Now);
            Assert.InRange(info.dogTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(info.serialNumberHexString, DogReader.FirstOrDefaultDog().GetDogBaseInfo().serialNumberHexString);
        }

        [Fact]
        public void WriteProvisionsOnlyTheChosenDog()
        {
            var dogs = Sense4Dog32.Dogs();
            var data = Provision(dogs[0], out _);

            var found = DogHandle.GetLORMELINDogs();
            Assert.Single(found);
            Assert.Equal(dogs[0].GetIndex(), found[0].GetIndex());
            var reader = DogReader.FirstOrDefaultLORMELINDog();
            // usedSpace is the sum of the three files, for example 4 + 13 + data.Length.
            Assert.Equal((uint)(exf.Length + config.Length + data.Length), reader.GetDogBaseInfo().usedSpace);

            string error = null;
            // A null config makes Write fail and set an error message.
            Assert.False(DogWriter.Write(dogs[0], true, exf, null, data, ref error));
            Assert.NotEmpty(error);

            error = null;
            // Data of the whole usable space cannot fit beside exf and config. The error names the
            // data file, and the old data can no longer be read afterwards.
            Assert.False(DogWriter.Write(dogs[0], true, exf, config, new byte[reader.GetDogBaseInfo().usableSpace], ref error));
            Assert.Contains("数据信息文件", error);
            Assert.Null(reader.Read());
        }

        [Fact]
        public void InitErasesTheDog()
        {
            Provision(Sense4Dog32.Dogs()[0], out _);
            string error = null;
            Assert.True(DogWriter.Init(DogHandle.FirstOrDefaultLORMELINDog(), true, ref error), error);
            Assert.Null(DogReader.FirstOrDefaultLORMELINDog().Read());
        }

        [Fact]
        public void ReadGivesTheWrittenDataOnlyWithTheUserPin()
        {
            Provision(Sense4Dog32.Dogs()[0], out var written);

            var read = DogReader.FirstOrDefaultLORMELINDog().Read();
            Assert.Equal(written.data, read.data);
            Assert.Equal(written.otherinfo, read.otherinfo);
            Assert.True(read.CheckSignature());

            // Without the user PIN the data file reads as an empty string.
            Assert.Equal("", new DogHandle(DogHandle.FirstOrDefaultLORMELINDog()).ReadFile(DogHandle.defaultDataFileID));
        }

        [Fact]
        public void FileIDIsValidRefusesReservedAndMalformedIDs()
        {
            Assert.True(DogHandle.FileIDIsValid(DogHandle.defaultDataFileID, out var fid));
            // The default ID "d100" parses to 0xd100; the reserved 3F00 and IDs that are not four
            // hex digits are refused.
            Assert.Equal(0xd100, fid);
            Assert.False(DogHandle.FileIDIsValid("3F00"));
            Assert.False(DogHandle.FileIDIsValid("d10"));
            Assert.False(DogHandle.FileIDIsValid("d1000"));
            Assert.False(DogHandle.FileIDIsValid("zzzz"));
        }

        [Fact]
        public void RWDataChangesOnlyFromItsCurrentValue()
        {
            Provision(Sense4Dog32.Dogs()[0], out _);
            var handle = new DogHandle(DogHandle.FirstOrDefaultLORMELINDog(), DogHandle.Create8BytesData(DogHandle.defaultUserPin));

            // RW data starts empty. Update and clear succeed only when given the current value.
            Assert.True(handle.CheckRWData(""));
            Assert.True(handle.UpdateRWData("", "abc"));
            Assert.True(handle.CheckRWData("abc"));
            Assert.False(handle.UpdateRWData("wrong", "def"));
            Assert.False(handle.ClearRWData("wrong"));
            Assert.True(handle.ClearRWData("abc"));
            Assert.True(handle.CheckRWData(""));
        }
    }
}
