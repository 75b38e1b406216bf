using System;

namespace Melnolio.Credit.Common
{
    /// <summary>
    ///  
    ///  将URI转化为本地加载地址的函数（非特定于具体对象的方法），
    ///  
    /// </summary>
    /// <param name="uri"></param>
    /// <returns></returns>
    internal delegate string GenImageFilePath(Uri uri);
}
