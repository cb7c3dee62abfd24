/*
 * Read-side entry point. It picks a dongle, either the first whose device ID matches the derived
 * one or simply the first enumerated, and then reads and decrypts its default data file into
 * DogData or fetches its base info. Read and GetDogBaseInfo catch every exception and return null,
 * so callers only need a null check.
 */
using System.Linq;

namespace LORMELIN.PluginDog
{
    /// <summary>
    /// 加密狗读取
    /// </summary>
    public class DogReader
    {
        /// <summary>
        /// 加密狗（可能为空）
        /// </summary>
        public Sense4Dog dog { get; private set; }

        /// <summary>
        /// 用加密狗初始化
        /// </summary>
        /// <param name="dog"></param>
        protected DogReader(Sense4Dog dog)
        {
            this.dog = dog;
        }

        /// <summary>
        /// 获取XCSJ的第一个加密狗。（注意：在有多个XCSJ加密狗的计算机上，获取的不定是哪一个XCSJ加密狗）
        /// </summary>
        /// <returns>获取失败返回null</returns>
        public static DogReader FirstOrDefaultLORMELINDog()
        {
            // Uses the ID-checked list, so a dongle not written by DogWriter.Write is not picked
            // here.
            var dog = DogHandle.GetLORMELINDogs().FirstOrDefault();
            if (dog != null) { return new DogReader(dog); }
            return null;
        }

        /// <summary>
        /// 获取第一个加密狗
        /// </summary>
        /// <returns>获取失败返回null</returns>
        public static DogReader FirstOrDefaultDog()
        {
            // Takes the first enumerated device with no ID check, so Read may fail on it when its
            // PIN differs.
            var dog = Sense4Dog32.Dogs().FirstOrDefault();
            if (dog != null) { return new DogReader(dog); }
            return null;
        }

        /// <summary>
        /// 读取。（自动进行数据的解密转换等操作。）
        /// </summary>
        /// <returns>返回读取到的数据。读取失败返回null。</returns>
        public virtual DogData Read()
        {
            try
            {
                // This is the 8-byte PIN that DogWriter.ChangeUserPIN sets. The plain default
                // string would no longer log in to a dongle after writing.
                var userPin = DogHandle.Create8BytesData(DogHandle.defaultUserPin);//根据用户密钥生成PIN码
                var dh = new DogHandle(this.dog, userPin);
                // A failed read gives "". Errors from decrypting or parsing that text land in the
                // catch and make the result null.
                return DogData.FromCiphertext(dh.ReadFile(DogHandle.defaultDataFileID));
            }
            catch { }
            return null;
        }

        /// <summary>
        /// 获取加密狗基础信息
        /// </summary>
        /// <returns></returns>
        public virtual DogBaseInfo GetDogBaseInfo()
        {
            try
            {
                // GetDogBaseInfo needs an open device, so the device is opened first and reset and
                // closed after the call.
                dog.Open();
                var di = dog.GetDogBaseInfo();
                dog.ResetAndClose();
                return di;
            }
            catch { }
            return null;
        }
    }
}
