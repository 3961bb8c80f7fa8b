/*
 * Hand-written strongly typed access to Strings.resx (embedded as Language.Strings): one property
 * per key, read through ResourceManager in Culture (null means the thread's UI culture).
 */
using System.Globalization;
using System.Resources;

namespace Language
{
    internal static class Strings
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("Language.Strings", typeof(Strings).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string DefaultPath_图片缓存 => ResourceManager.GetString("DefaultPath_图片缓存", Culture);

        public static string DefaultPath_已删除图片 => ResourceManager.GetString("DefaultPath_已删除图片", Culture);

        public static string DefaultPath_音频缓存 => ResourceManager.GetString("DefaultPath_音频缓存", Culture);

        public static string DefaultPath_已删除音频 => ResourceManager.GetString("DefaultPath_已删除音频", Culture);

        public static string Group_SaveAt => ResourceManager.GetString("Group_SaveAt", Culture);

        public static string MessageBox_文件已损坏 => ResourceManager.GetString("MessageBox_文件已损坏", Culture);

        public static string MessageBox_消息记录已清空 => ResourceManager.GetString("MessageBox_消息记录已清空", Culture);

        public static string MessageBox_Plugin_QPlus_Filter => ResourceManager.GetString("MessageBox_Plugin_QPlus_Filter", Culture);

        public static string MessageBox_Plugin_Real => ResourceManager.GetString("MessageBox_Plugin_Real", Culture);

        public static string MessageBox_SaveComplete => ResourceManager.GetString("MessageBox_SaveComplete", Culture);

        public static string MessageBox_ClearFile => ResourceManager.GetString("MessageBox_ClearFile", Culture);

        public static string MessageBox_EncounterError => ResourceManager.GetString("MessageBox_EncounterError", Culture);

        public static string MessageBox_ClearInfo => ResourceManager.GetString("MessageBox_ClearInfo", Culture);

        public static string MessageBox_ClearInfo2 => ResourceManager.GetString("MessageBox_ClearInfo2", Culture);

        public static string MessageBox_Confirm => ResourceManager.GetString("MessageBox_Confirm", Culture);

        public static string MessageBox_CopyToClipboard => ResourceManager.GetString("MessageBox_CopyToClipboard", Culture);

        public static string MessageBox_NullInfo => ResourceManager.GetString("MessageBox_NullInfo", Culture);
    }
}
