namespace Pelleren.DataAccess
{
    /// <summary>
    /// 当前登录上下文，由调用方传入
    /// </summary>
    public class CurrentContext
    {
        /// <summary>
        /// 登录人
        /// </summary>
        public string UserName { get; set; }
    }
}
