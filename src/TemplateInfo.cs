namespace UpgradeDatabase
{
    /// <summary>
    /// One old template, as TemplateTable records it before writing its file.
    /// </summary>
    public class TemplateInfo
    {
        public int TemplateId;
        public int ChannelId;
        public string TemplateName;
        public int TemplateType;
        public string ProjectName;
        public string TemplateFile;
        public bool IsDefaultInProject;
        public bool IsDefault;
        public bool Deleted;
        public int ModuleType;
    }
}
