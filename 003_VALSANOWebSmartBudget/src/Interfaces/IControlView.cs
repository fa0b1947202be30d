/*
 * Describes a control that is both drawable and a source of the table events. It exposes position,
 * bounds, visibility, enabled and active state, a Paint event, text, value setting by data
 * coordinates and anchor binding.
 */
using System.Drawing;
using System.Collections.Specialized;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolTip;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IControlView : IBaseEvents, IDrawable
    {
        int Left { get; set; }
        int Top { get; set; }
        Rectangle Bounds { get; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        bool IsActive { get; }
        event PaintEventHandler Paint;
        string GetText();

        bool SetValue(IDataCoordinates coord, object value);

        bool Update();

        void SetReflectedControlAttribs(StringDictionary attributesDictionary);

        void BindAnchors(bool withExtend);
    }
}
