/*
 * Entry point of the updater. The first argument records who launched it, and the rest are kept as
 * feature parameters. It then runs a self-check, fetches an access token and runs the update form
 * with a pipe manager. That manager is disposed once the form's message loop ends.
 */
using System;
using System.Windows.Forms;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.UpdateApp
{
    static class Program
    {
        /// <summary>
        /// 升级程序入口。参数：启动方（startapp / mainapp / updateapp / dkl），其后为功能参数（如 rpm：修复主程序）。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Log.WriteLog("升级程序启动，参数为：" + string.Join(",", args));

            //启动方
            string starter = args.Length > 0 ? args[0].ToLower() : "";
            // The first argument is lower-cased, so "StartApp" also matches; a missing or unknown
            // value counts as UpdateApp.
            if (starter == "startapp")
            {
                UpdateGlobalManager.instance.Starter = StarterType.StartApp;
            }
            else if (starter == "mainapp")
            {
                UpdateGlobalManager.instance.Starter = StarterType.MainApp;
            }
            else if (starter == "dkl")
            {
                UpdateGlobalManager.instance.Starter = StarterType.DKL;
            }
            else
            {
                UpdateGlobalManager.instance.Starter = StarterType.UpdateApp;
            }

            //功能参数
            for (int i = 1; i < args.Length; i++)
            {
                // args[0] is skipped: "startapp rpm" adds only "rpm".
                UpdateGlobalManager.instance.StartParam.Add(args[i]);
            }

            //自检不通过：由主程序修复升级程序
            if (!UpdateAppBLL.CheckMyself())
            {
                Log.WriteLog("自检不通过，启动主程序修复升级程序");
                // Returns right after handing the repair to the main program, without showing any
                // form.
                UpdateBLL.RunMainApp("updateapp rpu");
                return;
            }

            //取得访问服务端的凭证（静默升级接口需要accessToken）
            NetRequestHelper.getJWT();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (PipeMessageManager pipeManager = new PipeMessageManager())
            {
                // Application.Run blocks until the form closes, so the pipe manager is disposed
                // only then.
                Application.Run(new FormUpdateMain(pipeManager));
            }
        }
    }
}
