/*
 * Picks the item template for a media list entry: folders get FolderTemplate, and every other file
 * type gets ImageTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace PCB_Client.TemplateSelector
{
    /// <summary>
    /// 自定义模板选择器，根据不同类型分别匹配相应的模板
    /// </summary>
    public class MediaListTemplateSelector : DataTemplateSelector
    {
        // 文件
        public DataTemplate ImageTemplate
        {
            get;
            set;
        }
        // 文件夹
        public DataTemplate FolderTemplate
        {
            set;
            get;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item is cast with as to FileViewModel, and its FileTp alone decides the
            // template.
            if ((item as PCB_Client.ViewModels.FileViewModel).FileTp == ViewModels.FileViewModel.FileType.folder)
                return FolderTemplate;
            else
                return ImageTemplate;
        }
    }
}
