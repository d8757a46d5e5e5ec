/*
 * Builds the menu bar. It fills menuList with the top-level names and their items, then adds one
 * MenuControl per key to the given panel, replacing whatever the panel held. menusWidth is filled
 * later by those controls, keyed by each menu's position among the keys.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Threading;

namespace Syriren.Desktop
{
    public class TopMenu
    {
        public Dictionary<int, MenuControl> menusWidth = new Dictionary<int, MenuControl>();
        public Dictionary<string, List<string>> menuList;//菜单列表
        public TopMenu(StackPanel Container)
        {
            Container.Children.Clear();
            if (menuList == null)
            {
                menuList = new Dictionary<string, List<string>>();
                menuList.Add("登录", new List<string>() { "登录", "退出", "注销" });
                menuList.Add("工具", new List<string>() { "端口映射", "文件加速网关", "文件传送控制", "Vnn管理", "文件发送接收", "文件共享下载" });
            }
            foreach (string m in menuList.Keys)
            {
                Container.Children.Add(new MenuControl(this, m));
            }
        }
    }
}
