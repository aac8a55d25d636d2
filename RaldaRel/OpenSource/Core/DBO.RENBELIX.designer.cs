namespace RaldaRel.OpenSource.Core {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="raldarel")]
	public partial class RENBELIXDataContext : System.Data.Linq.DataContext {
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public RENBELIXDataContext() : 
				base(global::RaldaRel.OpenSource.Core.Properties.Settings.Default.raldarelConnectionString, mappingSource) {
		}
		
		public RENBELIXDataContext(string connection) : 
				base(connection, mappingSource) {
		}
		
		public RENBELIXDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource) {
		}
		
		public RENBELIXDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource) {
		}
		
		public RENBELIXDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource) {
		}
		
		public System.Data.Linq.Table<BlockType> BlockTypes {
			get {
				return this.GetTable<BlockType>();
			}
		}
		
		public System.Data.Linq.Table<BlockContainerTemplate> BlockContainerTemplates {
			get {
				return this.GetTable<BlockContainerTemplate>();
			}
		}
		
		public System.Data.Linq.Table<BlockTypeGroup> BlockTypeGroups {
			get {
				return this.GetTable<BlockTypeGroup>();
			}
		}
		
		public System.Data.Linq.Table<BlockTypeGroupBlockTypeMap> BlockTypeGroupBlockTypeMaps {
			get {
				return this.GetTable<BlockTypeGroupBlockTypeMap>();
			}
		}
		
		public System.Data.Linq.Table<DbPage> DbPages {
			get {
				return this.GetTable<DbPage>();
			}
		}
		
		public System.Data.Linq.Table<Block> Blocks {
			get {
				return this.GetTable<Block>();
			}
		}
		
		public System.Data.Linq.Table<BlockReference> BlockReferences {
			get {
				return this.GetTable<BlockReference>();
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block_Type_lkp")]
	public class BlockType : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockTypeId;
		
		private string _Type;
		
		private string _VirtualPath;
		
		private EntitySet<BlockTypeGroupBlockTypeMap> _BlockTypeGroupBlockTypeMaps;
		
		private EntitySet<Block> _Blocks;
		
		public BlockType() {
			this._BlockTypeGroupBlockTypeMaps = new EntitySet<BlockTypeGroupBlockTypeMap>(new Action<BlockTypeGroupBlockTypeMap>(this.attach_BlockTypeGroupBlockTypeMaps), new Action<BlockTypeGroupBlockTypeMap>(this.detach_BlockTypeGroupBlockTypeMaps));
			this._Blocks = new EntitySet<Block>(new Action<Block>(this.attach_Blocks), new Action<Block>(this.detach_Blocks));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="blockTypeId", Storage="_BlockTypeId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int BlockTypeId {
			get {
				return this._BlockTypeId;
			}
			set {
				if ((this._BlockTypeId != value)) {
					this.SendPropertyChanging();
					this._BlockTypeId = value;
					this.SendPropertyChanged("BlockTypeId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="type", Storage="_Type", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		public string Type {
			get {
				return this._Type;
			}
			set {
				if ((this._Type != value)) {
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="virtualPath", Storage="_VirtualPath", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string VirtualPath {
			get {
				return this._VirtualPath;
			}
			set {
				if ((this._VirtualPath != value)) {
					this.SendPropertyChanging();
					this._VirtualPath = value;
					this.SendPropertyChanged("VirtualPath");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockType_BlockTypeGroupBlockTypeMap", Storage="_BlockTypeGroupBlockTypeMaps", ThisKey="BlockTypeId", OtherKey="BlockTypeId")]
		public EntitySet<BlockTypeGroupBlockTypeMap> BlockTypeGroupBlockTypeMaps {
			get {
				return this._BlockTypeGroupBlockTypeMaps;
			}
			set {
				this._BlockTypeGroupBlockTypeMaps.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockType_Block", Storage="_Blocks", ThisKey="BlockTypeId", OtherKey="BlockTypeId")]
		public EntitySet<Block> Blocks {
			get {
				return this._Blocks;
			}
			set {
				this._Blocks.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlockTypeGroupBlockTypeMaps(BlockTypeGroupBlockTypeMap entity) {
			this.SendPropertyChanging();
			entity.BlockType = this;
		}
		
		private void detach_BlockTypeGroupBlockTypeMaps(BlockTypeGroupBlockTypeMap entity) {
			this.SendPropertyChanging();
			entity.BlockType = null;
		}
		
		private void attach_Blocks(Block entity) {
			this.SendPropertyChanging();
			entity.BlockType = this;
		}
		
		private void detach_Blocks(Block entity) {
			this.SendPropertyChanging();
			entity.BlockType = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_BlockContainer_Template")]
	public class BlockContainerTemplate : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockContainerTemplateId;
		
		private string _Name;
		
		private string _TemplateContent;
		
		public BlockContainerTemplate() {
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlockContainerTemplateId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int BlockContainerTemplateId {
			get {
				return this._BlockContainerTemplateId;
			}
			set {
				if ((this._BlockContainerTemplateId != value)) {
					this.SendPropertyChanging();
					this._BlockContainerTemplateId = value;
					this.SendPropertyChanged("BlockContainerTemplateId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string Name {
			get {
				return this._Name;
			}
			set {
				if ((this._Name != value)) {
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TemplateContent", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string TemplateContent {
			get {
				return this._TemplateContent;
			}
			set {
				if ((this._TemplateContent != value)) {
					this.SendPropertyChanging();
					this._TemplateContent = value;
					this.SendPropertyChanged("TemplateContent");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block_Type_Group")]
	public class BlockTypeGroup : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockTypeGroupId;
		
		private string _GroupName;
		
		private EntitySet<BlockTypeGroupBlockTypeMap> _BlockTypeGroupBlockTypeMaps;
		
		public BlockTypeGroup() {
			this._BlockTypeGroupBlockTypeMaps = new EntitySet<BlockTypeGroupBlockTypeMap>(new Action<BlockTypeGroupBlockTypeMap>(this.attach_BlockTypeGroupBlockTypeMaps), new Action<BlockTypeGroupBlockTypeMap>(this.detach_BlockTypeGroupBlockTypeMaps));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlockTypeGroupId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int BlockTypeGroupId {
			get {
				return this._BlockTypeGroupId;
			}
			set {
				if ((this._BlockTypeGroupId != value)) {
					this.SendPropertyChanging();
					this._BlockTypeGroupId = value;
					this.SendPropertyChanged("BlockTypeGroupId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GroupName", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string GroupName {
			get {
				return this._GroupName;
			}
			set {
				if ((this._GroupName != value)) {
					this.SendPropertyChanging();
					this._GroupName = value;
					this.SendPropertyChanged("GroupName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockTypeGroup_BlockTypeGroupBlockTypeMap", Storage="_BlockTypeGroupBlockTypeMaps", OtherKey="BlockTypeGroupId")]
		public EntitySet<BlockTypeGroupBlockTypeMap> BlockTypeGroupBlockTypeMaps {
			get {
				return this._BlockTypeGroupBlockTypeMaps;
			}
			set {
				this._BlockTypeGroupBlockTypeMaps.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_BlockTypeGroupBlockTypeMaps(BlockTypeGroupBlockTypeMap entity) {
			this.SendPropertyChanging();
			entity.BlockTypeGroup = this;
		}
		
		private void detach_BlockTypeGroupBlockTypeMaps(BlockTypeGroupBlockTypeMap entity) {
			this.SendPropertyChanging();
			entity.BlockTypeGroup = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Block_Type_Group_Block_Type_Map")]
	public class BlockTypeGroupBlockTypeMap : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _BlockTypeGroupId;
		
		private int _BlockTypeId;
		
		private int _SortOrder;
		
		private EntityRef<BlockTypeGroup> _BlockTypeGroup;

		private EntityRef<BlockType> _BlockType;

		public BlockTypeGroupBlockTypeMap() {
			this._BlockTypeGroup = default(EntityRef<BlockTypeGroup>);
			this._BlockType = default(EntityRef<BlockType>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlockTypeGroupId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int BlockTypeGroupId {
			get {
				return this._BlockTypeGroupId;
			}
			set {
				if ((this._BlockTypeGroupId != value)) {
					if (this._BlockTypeGroup.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._BlockTypeGroupId = value;
					this.SendPropertyChanged("BlockTypeGroupId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BlockTypeId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int BlockTypeId {
			get {
				return this._BlockTypeId;
			}
			set {
				if ((this._BlockTypeId != value)) {
					if (this._BlockType.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._BlockTypeId = value;
					this.SendPropertyChanged("BlockTypeId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SortOrder", DbType="Int NOT NULL")]
		public int SortOrder {
			get {
				return this._SortOrder;
			}
			set {
				if ((this._SortOrder != value)) {
					this.SendPropertyChanging();
					this._SortOrder = value;
					this.SendPropertyChanged("SortOrder");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockTypeGroup_BlockTypeGroupBlockTypeMap", Storage="_BlockTypeGroup", ThisKey="BlockTypeGroupId", IsForeignKey=true)]
		public BlockTypeGroup BlockTypeGroup {
			get {
				return this._BlockTypeGroup.Entity;
			}
			set {
				BlockTypeGroup previousValue = this._BlockTypeGroup.Entity;
				if (((previousValue != value) 
							|| (this._BlockTypeGroup.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._BlockTypeGroup.Entity = null;
						previousValue.BlockTypeGroupBlockTypeMaps.Remove(this);
					}
					this._BlockTypeGroup.Entity = value;
					if ((value != null)) {
						value.BlockTypeGroupBlockTypeMaps.Add(this);
						this._BlockTypeGroupId = value.BlockTypeGroupId;
					}
					else {
						this._BlockTypeGroupId = default(int);
					}
					this.SendPropertyChanged("BlockTypeGroup");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="BlockType_BlockTypeGroupBlockTypeMap", Storage="_BlockType", ThisKey="BlockTypeId", OtherKey="BlockTypeId", IsForeignKey=true)]
		public BlockType BlockType {
			get {
				return this._BlockType.Entity;
			}
			set {
				BlockType previousValue = this._BlockType.Entity;
				if (((previousValue != value) 
							|| (this._BlockType.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._BlockType.Entity = null;
						previousValue.BlockTypeGroupBlockTypeMaps.Remove(this);
					}
					this._BlockType.Entity = value;
					if ((value != null)) {
						value.BlockTypeGroupBlockTypeMaps.Add(this);
						this._BlockTypeId = value.BlockTypeId;
					}
					else {
						this._BlockTypeId = default(int);
					}
					this.SendPropertyChanged("BlockType");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RENBELIX_Page")]
	public class DbPage : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _PageId;
		
		private string _Name;
		
		private bool _Deletable;
		
		private System.Nullable<int> _BlockId;
		
		private EntityRef<Block> _Block;
		
		public DbPage() {
			this._Block = default(EntityRef<Block>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="pageId", Storage="_PageId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int PageId {
			get {
				return this._PageId;
			}
			set {
				if ((this._PageId != value)) {
					this.SendPropertyChanging();
					this._PageId = value;
					this.SendPropertyChanged("PageId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
		public string Name {
			get {
				return this._Name;
			}
			set {
				if ((this._Name != value)) {
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="deletable", Storage="_Deletable", DbType="Bit NOT NULL")]
		public bool Deletable {
			get {
				return this._Deletable;
			}
			set {
				if ((this._Deletable != value)) {
					this.SendPropertyChanging();
					this._Deletable = value;
					this.SendPropertyChanged("Deletable");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="blockId", Storage="_BlockId", DbType="Int")]
		public System.Nullable<int> BlockId {
			get {
				return this._BlockId;
			}
			set {
				if ((this._BlockId != value)) {
					if (this._Block.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._BlockId = value;
					this.SendPropertyChanged("BlockId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Block_DbPage", Storage="_Block", ThisKey="BlockId", OtherKey="BlockId", IsForeignKey=true)]
		public Block Block {
			get {
				return this._Block.Entity;
			}
			set {
				Block previousValue = this._Block.Entity;
				if (((previousValue != value) 
							|| (this._Block.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._Block.Entity = null;
						previousValue.DbPages.Remove(this);
					}
					this._Block.Entity = value;
					if ((value != null)) {
						value.DbPages.Add(this);
						this._BlockId = value.BlockId;
					}
					else {
						this._BlockId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Block");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
