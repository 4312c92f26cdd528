// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public class Description
    {
        public Description() { }
        public DateTime CreationDate { get; set; }
        public int Id { get; set; }
        public object Location { get; set; }
        public string Value { get; set; }
    }
}
