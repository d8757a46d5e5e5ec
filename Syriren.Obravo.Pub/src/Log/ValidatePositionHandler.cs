namespace Syriren.Log
{
    /// <summary>
    /// 单击坐标验证委托
    /// </summary>
    /// <param name="TransX">单击处X坐标</param>
    /// <param name="TransY">单击处Y坐标</param>
    /// <returns>允许高亮提示坐标返回TRUE，否则返回FALSE</returns>
    public delegate bool ValidatePositionHandler(double TransX, double TransY);
}
