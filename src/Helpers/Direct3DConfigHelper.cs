/*
 * Turns WPF hardware rendering on or off for the current user by writing one registry DWORD.
 */
using Microsoft.Win32;

namespace PCB_Client.Helpers
{
    public static class Direct3DConfigHelper
    {
        /// <summary>
        /// 为当前用户打开或关闭WPF硬件加速(HKCU\Software\Microsoft\Avalon.Graphics\DisableHWAcceleration)，下次启动生效
        /// </summary>
        public static void EnableDirect3D(bool enable)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Avalon.Graphics"))
            {
                // CreateSubKey opens the key or creates it. The flag is inverted: enable writes 0,
                // which allows acceleration, and disable writes 1.
                key.SetValue("DisableHWAcceleration", enable ? 0 : 1, RegistryValueKind.DWord);
            }
        }
    }
}
