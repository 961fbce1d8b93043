namespace Pelleren.DataAccess
{
    /// <summary>
    /// 数据列，Common.ComputeExpress按其小数位数取整
    /// </summary>
    public class DataColumn
    {
        /// <summary>
        /// 小数位数
        /// </summary>
        public int DecimalDigits { get; set; }
    }
}
