using System.Globalization;
using Xunit;

namespace Syriren.Tests
{
    // The neutral resources of Syriren.Resources.Lang are English; the zh-CN satellite holds the Chinese texts.
    // Strings.Culture is static, so both cases run in one test. (Syriren.Options.Lang's texts show in PortMapTests.)
    public class ResourcesLangTests
    {
        [Fact]
        public void ResourcesLang_EnglishNeutral_ChineseSatellite()
        {
            var saved = CultureInfo.CurrentUICulture;
            try
            {
                Syriren.Resources.Lang.Strings.Culture = null;
                CultureInfo.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Login failed", Syriren.Resources.Lang.Strings.loginFail);

                Syriren.Resources.Lang.Strings.Culture = new CultureInfo("zh-CN");
                Assert.Equal("登录失败", Syriren.Resources.Lang.Strings.loginFail);
            }
            finally
            {
                Syriren.Resources.Lang.Strings.Culture = null;
                CultureInfo.CurrentUICulture = saved;
            }
        }
    }
}
