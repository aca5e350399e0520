using System.Windows;
using System.Windows.Controls;

namespace MotorSimulator.Views.SubViews;
/// <summary>
/// StringView.xaml에 대한 상호 작용 논리
/// </summary>
public partial class StringView : UserControl
{
    /// <summary>
    /// Holds the send and receive text boxes and has no logic of its own.
    /// </summary>
    public StringView()
    {
        InitializeComponent();
    }
}
