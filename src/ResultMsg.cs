using System;

namespace Pelleren
{
    //返回结果信息
    [Serializable]
    public class ResultMsg
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int StatusCode { get; set; }
        /// <summary>
        /// 错误詳情
        /// </summary>
        public string Info { get; set; }
        /// <summary>
        /// 数据对象
        /// </summary>
        public object Data { get; set; }
    }
}
