namespace LORMELIN.Helper
{
    /// <summary>
    /// Json类型对象: 可由 <see cref="JsonHelper.ToJsonTypeObject{T}(string)"/> 从Json文本创建的对象
    /// </summary>
    public interface IJsonTypeObject
    {
    }
}
