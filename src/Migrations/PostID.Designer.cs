namespace FormPlugin_Dermatology.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.0-60623")]
    public sealed partial class PostID : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PostID));
        
        string IMigrationMetadata.Id
        {
            get { return "201412052241459_PostID"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
