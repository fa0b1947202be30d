namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Метод вычисляет аргумент
    /// </summary>
    /// <param name="arg">Вычисляемый параметр</param>
    /// <param name="pressedToolKey">Код нажатой кнопки в панели</param>
    /// <param name="args">Параметры кнопки в панели</param>
    /// <returns>Вычисленный аргумент</returns>
    public delegate object ArgumentResolverHandler(string arg, string pressedToolKey, string[] args);
}
