using System.IO;

namespace Setup
{
    /// <summary>
    /// 下载协议接口
    /// </summary>
    public interface IProtocolProvider
    {
        /// <summary>
        /// 获取远程文件信息，stream为从第0个字节开始的内容
        /// </summary>
        RemoteFileInfo GetFileInfo(ResourceLocation location, ProxySettings proxy, out Stream stream);

        /// <summary>
        /// 获取从from到to的内容，to小于0时到文件结尾
        /// </summary>
        Stream CreateStream(ResourceLocation location, ProxySettings proxy, long from, long to);
    }
}
