using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines one or more corresponding layout areas
    /// </summary>
    [System.Flags]
    public enum EUILayoutAreaType : ulong
    {
        /// <summary>
        /// Is undefined and will be used to clear other layout types.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Indicates first hierarchy.
        /// </summary>
        FirstHierarchy = 1,
        /// <summary>
        /// Utilizes second hierarchy.
        /// </summary>
        SecondHierarchy = 2,
        /// <summary>
        /// Executes third hierarchy.
        /// </summary>
        ThirdHierarchy = 3,
        /// <summary>
        /// Processes fourth hierarchy.
        /// </summary>
        FourthHierarchy = 4,
        /// <summary>
        /// Processes all hierarchies
        /// </summary>
        AllHierarchies = FirstHierarchy | SecondHierarchy | ThirdHierarchy | FourthHierarchy,
        /// <summary>
        /// Is used by LayoutPanel and determines default behavior of an output.
        /// </summary>
        /// <remarks>Is equal to FirstHierarchy.</remarks>
        Default = FirstHierarchy,

        /// <summary>
        /// Is used by LayoutPanel and determines explorer behavior of an output.
        /// </summary>
        Explorer = 8,
        /// <summary>
        /// Is used by LayoutPanel and determines editor behavior of an output.
        /// </summary>
        Editor = 16,
        /// <summary>
        /// Is used by LayoutPanel and determines editor footer behavior of an output.
        /// </summary>
        Footer = 32,
        /// <summary>
        /// Is used by LayoutPanel and determines areas of a main area.
        /// </summary>
        MainArea = 64,
        /// <summary>
        /// Is used by LayoutPanel and determines areas of a sub main area.
        /// </summary>
        SubMainArea = 128,
        /// <summary>
        /// Is used by LayoutPanel and determines the rastered control group.
        /// </summary>
        ControlGroup = 256,

        /// <summary>
        /// Is used by LayoutPanel and determines popover area.
        /// </summary>
        PopOver = 512,

        /// <summary>
        /// Is used by LayoutPanel and determines tool bar area.
        /// </summary>
        InToolBar = 1024,

        /// <summary>
        /// Is used by LayoutPanel and determines the table header area.
        /// </summary>
        UITableHeader = 2048,

        /// <summary>
        /// Is used by LayoutPanel and determines the table content area.
        /// </summary>
        UITableContent = 4096,

        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of a explorers area.
        /// </summary>
        ExplorerRaster = Explorer | InRaster,
        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of a last item in explorers area.
        /// </summary>
        ExplorerRasterLastItem = Explorer | InRaster | LastItem,

        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of a editors area.
        /// </summary>
        EditorRaster = Editor | InRaster,
        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of a last item in editors area.
        /// </summary>
        EditorRasterLastItem = Editor | InRaster | LastItem,

        /// <summary>
        /// Is used by LayoutPanel and determines footer parts of a editors area.
        /// </summary>
        EditorFooter = Footer | Editor,

        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of a control group area.
        /// </summary>
        ControlGroupRaster = ControlGroup | InRaster,
        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of the last item of a control group area.
        /// </summary>
        ControlGroupRasterLastItem = ControlGroup | InRaster | LastItem,

        /// <summary>
        /// Is used by LayoutPanel and determines raster parts.
        /// </summary>
        InRaster = 8192,

        /// <summary>
        /// Is used by LayoutPanel and determines the first item.
        /// </summary>
        FirstItem = 16384,

        /// <summary>
        /// Is used by LayoutPanel and determines the last item.
        /// </summary>
        LastItem = 32768,

        /// <summary>
        /// Is used by LayoutPanel and determines the Main tab control area.
        /// </summary>
        TabControl = 65536,

        /// <summary>
        /// Is used by LayoutPanel and determines raster parts of the last item of a tab control area.
        /// </summary>
        TabControlRasterLastItem = TabControl | InRaster | LastItem,

        /// <summary>
        /// Is used by LayoutPanel and determines the UIAccordion controls area.
        /// </summary>
        AccordionItem = 131072,

        /// <summary>
        /// Is used by LayoutPanel and determines the UIMainArea control and is responsible of appearance.
        /// </summary>
        DefaultMainArea = 262144,

        /// <summary>
        /// Is used by LayoutPanel and determines areas of a settings area.
        /// </summary>
        SettingsAreaItem = 524288,

        /// <summary>
        /// Is used by LayoutPanel and determines the UITag control.
        /// </summary>
        UITag = 1048576,

        /// <summary>
        /// LayoutPanel could use it to determine the area where UIColorScaleEx steps would be rendered.
        /// </summary>
        ColorScaleEx = 2097152,
    }
}
