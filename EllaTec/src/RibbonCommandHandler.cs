/*
 * Lets ribbon buttons run commands: Execute takes the clicked button from the parameter and sends
 * its CommandParameter, cast to string, to the active document's command line.
 */
using System;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;

namespace EllaTec
{
    /// <summary>
    /// 功能区按钮的命令：把按钮的CommandParameter发送到当前文档的命令行
    /// </summary>
    public class RibbonCommandHandler : ICommand
    {
        // 按钮总是可用，不会触发此事件
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Autodesk.Windows.RibbonButton button = parameter as Autodesk.Windows.RibbonButton;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null != button && null != doc)
            {
                // Nothing is sent when the parameter is not a RibbonButton or no document is
                // active, and the string is sent exactly as the button holds it.
                doc.SendStringToExecute((string)button.CommandParameter, true, false, true);
            }
        }
    }
}
