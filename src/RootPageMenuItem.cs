/*
 * Pairs a menu entry's title with its target page type.
 */
using System;

namespace SelneRix
{
    public class RootPageMenuItem
    {
        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
