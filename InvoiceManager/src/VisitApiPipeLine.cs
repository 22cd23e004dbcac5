/*
 * Declares a parameterless AutoLogin delegate and a four-state enum for waiting on pipe messages.
 */
using System.Windows;
using System.IO.Pipes;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.MainApp
{
    public delegate void AutoLogin();

    public enum PipeWaitMsgSate
    {
        None,
        Waiting,
        OutTime,
        GetMsg, 

    } 
}
