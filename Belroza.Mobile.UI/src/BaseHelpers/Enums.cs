/*
 * Declares the chart kinds and the value-formatting kinds; ChartType's default value is NotSet.
 */
namespace Belroza.Mobile.UI.BaseHelpers
{
    public enum ChartType
    {
        NotSet,
        PieChart,
        BarChart
    }

    public enum FormatType
    {
        Variation,
        Decimal,
        Integer,
        Default,
        Money,
        MoneyDecimal,
        int_format,
        money_format,
        percent_format
    }
}
