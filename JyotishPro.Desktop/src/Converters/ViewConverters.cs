/*
 * One-way converters from bound values to Visibility for the views. Each hides an element with
 * Collapsed, which also removes it from layout.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JyotishPro.Desktop.Converters;

public sealed class NullToCollapsedConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Any non-null value, including an empty string or false, counts as present.
        return value is null ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // ConvertBack always throws, so bindings that use these converters must be one-way.
        throw new NotSupportedException();
    }
}

public sealed class NullToVisibleConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is null ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

// bool を Visibility に反転する（true → Collapsed, false → Visible）
public sealed class InverseBoolToVisibilityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only a boxed true matches, so null or a non-bool value leaves the element visible.
        return value is true ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

// 列挙型の等価判定を Visibility へ（paramで指定した名前と一致したときだけ見せる）
public sealed class EnumEqualsToVisibilityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Compares the enum's ToString name with the parameter text exactly and case-sensitively;
        // a null value or null parameter hides the element.
        return value is not null && parameter is not null
            && string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal)
            ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
