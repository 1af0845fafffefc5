using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using JalraNo.Feedsource.Model.Entities;
using System.Xml.Serialization;
using System.ComponentModel;
namespace JalraNo.Feedsource.Model.FileSystemEvents
{
    
    [EdmEntityTypeAttribute(NamespaceName="FileSystemEventModel", Name="FolderItem")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class FolderItem : EntityObject
    {
        public FolderItem() {}
        public FolderItem(FileSystemChangedEventArgs e)
        {
            FolderItemId = System.Guid.NewGuid();
            Time = System.DateTime.Now;
            Type = (int)e.EventType;
            Path = e.FullPath;
            OldPath = e.OldFullPath;
            User = e.User;
        }

        #region Factory Method
    
        /// <summary>
        /// Create a new FolderItem object.
        /// </summary>
        /// <param name="folderItemId">Initial value of the FolderItemId property.</param>
        /// <param name="time">Initial value of the Time property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        /// <param name="path">Initial value of the Path property.</param>
        /// <param name="oldPath">Initial value of the OldPath property.</param>
        /// <param name="user">Initial value of the User property.</param>
        public static FolderItem CreateFolderItem(global::System.Guid folderItemId, global::System.DateTime time, global::System.Int32 type, global::System.String path, global::System.String oldPath, global::System.String user)
        {
            FolderItem folderItem = new FolderItem();
            folderItem.FolderItemId = folderItemId;
            folderItem.Time = time;
            folderItem.Type = type;
            folderItem.Path = path;
            folderItem.OldPath = oldPath;
            folderItem.User = user;
            return folderItem;
        }

        #endregion

        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public global::System.Guid FolderItemId
        {
            get
            {
                return _FolderItemId;
            }
            set
            {
                this.ReportPropertyChanging("FolderItemId");
                this._FolderItemId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("FolderItemId");
            }
        }
        private global::System.Guid _FolderItemId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.DateTime Time
        {
            get
            {
                return _Time;
            }
            set
            {
                this.ReportPropertyChanging("Time");
                this._Time = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Time");
            }
        }
        private global::System.DateTime _Time;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                this.ReportPropertyChanging("Type");
                this._Type = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Type");
            }
        }
        private global::System.Int32 _Type;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Path
        {
            get
            {
                return _Path;
            }
            set
            {
                this.ReportPropertyChanging("Path");
                this._Path = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Path");
            }
        }
        private global::System.String _Path;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String OldPath
        {
            get
            {
                return _OldPath;
            }
            set
            {
                this.ReportPropertyChanging("OldPath");
                this._OldPath = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("OldPath");
            }
        }
        private global::System.String _OldPath;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String User
        {
            get
            {
                return _User;
            }
            set
            {
                this.ReportPropertyChanging("User");
                this._User = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("User");
            }
        }
        private global::System.String _User;

        #endregion

        #region Navigation Properties
    
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("FileSystemEventModel", "FK_Folder_FolderItem", "Folder")]
        public Folder Folder
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Folder>("FileSystemEventModel.FK_Folder_FolderItem", "Folder").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Folder>("FileSystemEventModel.FK_Folder_FolderItem", "Folder").Value = value;
            }
        }

        [DataMemberAttribute()]
        [BrowsableAttribute(false)]
        public EntityReference<Folder> FolderReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Folder>("FileSystemEventModel.FK_Folder_FolderItem", "Folder");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Folder>("FileSystemEventModel.FK_Folder_FolderItem", "Folder", value);
                }
            }
        }

        #endregion
    }
}
