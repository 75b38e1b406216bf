// Stand-in for the phone's System.Data.Linq.Mapping attributes: mark the row classes and their columns for the DataContext stand-in.
namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public string DbType { get; set; }
        public bool IsDbGenerated { get; set; }
        public AutoSync AutoSync { get; set; }
        public bool CanBeNull { get; set; }
        public bool IsVersion { get; set; }
    }

    public enum AutoSync { Default, OnInsert }
}
