using System;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    // обработка событий на таблицах (валидация, расчеты, вызов словарей и справочников)
    public delegate Boolean ColumnHandler(IDataCoordinates coord, object value);
}
