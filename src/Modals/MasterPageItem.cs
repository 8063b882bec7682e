using System;
using System.Collections.Generic;

namespace QuanoVio
{
    /// <summary>
    /// One entry of the menu; GroupedList, when set, lists the providers shown under it.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public List<MasterPageGrouped> GroupedList { get; set; }
    }

    /// <summary>
    /// One provider under a menu entry, opened as the detail page with its own bar colours.
    /// </summary>
    public class MasterPageGrouped
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public string BarBackGroundColor { get; set; }
        public string BarTextColor { get; set; }
        public string IsText { get; set; }
        public string IsImage { get; set; }
    }
}
