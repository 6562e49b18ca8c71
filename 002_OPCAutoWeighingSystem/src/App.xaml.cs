using System.Windows;
using System.Windows.Controls;

using System.Data.SqlClient;
using Common;

namespace OPC.AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
