/*
 * Gives the wait dialog the shared skin and the shared WaitDialogParams instance; it holds no
 * state of its own.
 */
using MaterialDesignThemes.Wpf;
using System.Windows.Media.TextFormatting;
using UniversalConnect;
using CyvaLio.Utility;
using CyvaLio;
using System.Net.Http;
using System.Windows.Interop;

using System.Windows;
using System.Data.Common;
using System.Windows.Controls;

namespace CyvaLio.ViewModels
{
    public class WaitDialogViewModel : ObservableObject
    {
        public PelneTia.SkinData ActiveSkin { get { return PelneTia.SkinData.Instance; } }
        public WaitDialogParams Params { get { return WaitDialogParams.Instance; } }
    }
}
