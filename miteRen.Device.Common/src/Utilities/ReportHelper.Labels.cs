using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace miteRen.Device.Common.Utilities
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// A label of plain text or, with useDynamicValues, of a criteria expression bound as it is
        /// (no #code# fields); the register reports build their labels this way.
        /// </summary>
        public static void AddLabel(this Band band, string textOrExpression, float pageWidth, Action<XRLabel> labelSettings, bool useDynamicValues = false)
        {
            var label = new XRLabel
            {
                Parent = band,
                WidthF = pageWidth,
                HeightF = 0,
                ProcessNullValues = ValueSuppressType.SuppressAndShrink,
                CanShrink = true,
                AutoWidth = false,
                Padding = new PaddingInfo(0, 0, 0, 0, 96F)
            };

            if (useDynamicValues)
            {
                label.ExpressionBindings.Add(new ExpressionBinding("Text", textOrExpression));
            }
            else
            {
                label.Text = textOrExpression;
            }

            labelSettings?.Invoke(label);
            band.Controls.Add(label);
        }
    }
}
