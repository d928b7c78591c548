/*
 * Holds one version string of up to 36 characters in class MDVersion.
 */
using SQLite;
using System;

namespace SelneRix.Model
{
    public class MDVersion
    {
        [MaxLength(36)]
        [Column("Version")]
        public string Version { get; set; }
    }
}
