#pragma warning disable 1591

namespace RaldaRel.OpenSource.Core
{
	using System.Data.Linq.Mapping;
	using System.Data.Linq;
	using System.ComponentModel;
	using System;
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block")]
	public class Block : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockId;
		
		private int _BlockTypeId;
		
		private System.Xml.Linq.XElement _Data;
		
		private string _Name;
		
		private System.Xml.Linq.XElement _HeaderData;
		
		private System.Xml.Linq.XElement _Conditions;
		
		private EntitySet<DbPage> _DbPages;
		
		private EntityRef<BlockReference> _BlockReference;
		
		private EntityRef<BlockType> _BlockType;
		
		public Block()
		{
			this._DbPages = new EntitySet<DbPage>(new Action<DbPage>(this.attach_DbPages), new Action<DbPage>(this.detach_DbPages));
			this._BlockReference = default(EntityRef<BlockReference>);
			this._BlockType = default(EntityRef<BlockType>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="blockId", Storage="_BlockId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int BlockId
		{
			get
			{
				return this._BlockId;
			}
			set
			{
				if ((this._BlockId != value))
				{
					this.SendPropertyChanging();
					this._BlockId = value;
					this.SendPropertyChanged("BlockId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="blockTypeId", Storage="_BlockTypeId", DbType="Int NOT NULL")]
		public int BlockTypeId
		{
			get
			{
				return this._BlockTypeId;
			}
			set
			{
				if ((this._BlockTypeId != value))
				{
					this.SendPropertyChanging();
					this._BlockTypeId = value;
					this.SendPropertyChanged("BlockTypeId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="data", Storage="_Data", DbType="Xml", UpdateCheck=UpdateCheck.Never)]
		public System.Xml.Linq.XElement Data
		{
			get
			{
				return this._Data;
			}
			set
			{
				if ((this._Data != value))
				{
					this.SendPropertyChanging();
					this._Data = value;
					this.SendPropertyChanged("Data");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="NVarChar(256)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="headerData", Storage="_HeaderData", DbType="Xml", UpdateCheck=UpdateCheck.Never)]
		public System.Xml.Linq.XElement HeaderData
		{
			get
			{
				return this._HeaderData;
			}
			set
			{
				if ((this._HeaderData != value))
				{
					this.SendPropertyChanging();
					this._HeaderData = value;
					this.SendPropertyChanged("HeaderData");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="conditions", Storage="_Conditions", DbType="Xml", UpdateCheck=UpdateCheck.Never)]
		public System.Xml.Linq.XElement Conditions
		{
			get
			{
				return this._Conditions;
			}
			set
			{
				if ((this._Conditions != value))
				{
					this.SendPropertyChanging();
					this._Conditions = value;
					this.SendPropertyChanged("Conditions");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_DbPage", Storage="_DbPages", ThisKey="BlockId", OtherKey="BlockId")]
		public EntitySet<DbPage> DbPages
		{
			get
			{
				return this._DbPages;
			}
			set
			{
				this._DbPages.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_BlockReference", Storage="_BlockReference", ThisKey="BlockId", IsUnique=true, IsForeignKey=false)]
		public BlockReference BlockReference
		{
			get
			{
				return this._BlockReference.Entity;
			}
			set
			{
				BlockReference previousValue = this._BlockReference.Entity;
				if (((previousValue != value) 
							|| (this._BlockReference.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._BlockReference.Entity = null;
						previousValue.Block = null;
					}
					this._BlockReference.Entity = value;
					if ((value != null))
					{
						value.Block = this;
					}
					this.SendPropertyChanged("BlockReference");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockType_Block", Storage="_BlockType", ThisKey="BlockTypeId", OtherKey="BlockTypeId", IsForeignKey=true)]
		public BlockType BlockType
		{
			get
			{
				return this._BlockType.Entity;
			}
			set
			{
				BlockType previousValue = this._BlockType.Entity;
				if (((previousValue != value) 
							|| (this._BlockType.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._BlockType.Entity = null;
						previousValue.Blocks.Remove(this);
					}
					this._BlockType.Entity = value;
					if ((value != null))
					{
						value.Blocks.Add(this);
						this._BlockTypeId = value.BlockTypeId;
					}
					else
					{
						this._BlockTypeId = default(int);
					}
					this.SendPropertyChanged("BlockType");
				}
			}
		}
		
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_DbPages(DbPage entity)
		{
			this.SendPropertyChanging();
			entity.Block = this;
		}
		
		private void detach_DbPages(DbPage entity)
		{
			this.SendPropertyChanging();
			entity.Block = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block_Reference")]
	public class BlockReference : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockId;
		
		private string _Name;
		
		private int _RefCount;
		
		private EntityRef<Block> _Block;
		
		public BlockReference()
		{
			this._Block = default(EntityRef<Block>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlockId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int BlockId
		{
			get
			{
				return this._BlockId;
			}
			set
			{
				if ((this._BlockId != value))
				{
					if (this._Block.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._BlockId = value;
					this.SendPropertyChanged("BlockId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RefCount", DbType="Int NOT NULL")]
		public int RefCount
		{
			get
			{
				return this._RefCount;
			}
			set
			{
				if ((this._RefCount != value))
				{
					this.SendPropertyChanging();
					this._RefCount = value;
					this.SendPropertyChanged("RefCount");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_BlockReference", Storage="_Block", ThisKey="BlockId", OtherKey="BlockId", IsForeignKey=true)]
		public Block Block
		{
			get
			{
				return this._Block.Entity;
			}
			set
			{
				Block previousValue = this._Block.Entity;
				if (((previousValue != value) 
							|| (this._Block.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Block.Entity = null;
						previousValue.BlockReference = null;
					}
					this._Block.Entity = value;
					if ((value != null))
					{
						value.BlockReference = this;
						this._BlockId = value.BlockId;
					}
					else
					{
						this._BlockId = default(int);
					}
					this.SendPropertyChanged("Block");
				}
			}
		}
		
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
namespace RaldaRel.OpenSource.Core.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=dual;Initial Catalog=raldarel;Integrated Security=True")]
        public string raldarelConnectionString {
            get {
                return ((string)(this["raldarelConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=sqlhost.example;Initial Catalog=raldarel;Integrated Security=True")]
        public string raldarelConnectionString1 {
            get {
                return ((string)(this["raldarelConnectionString1"]));
            }
        }
    }
}
#pragma warning restore 1591
