/*
 * Represents one named text template stored in a database and mirrors it to a file on disk. Static
 * methods read, list, add, update and delete template rows through stored procedures, either
 * against a host's database or against the default one. The instance overrides of DbFileBase
 * supply the timestamp procedure name and build the local path from the template folder and the
 * host. They also create the file by fetching the template for a host and key and passing its text
 * to the wtf delegate. The folder and the writer delegate are set per instance by the
 * constructors, and the delegate defaults to a plain File.WriteAllText.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.IO;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// 用于表示相关模板设置的类
    /// </summary>
    public class DbTemplate : DbFileBase, ILoadFromDataRow
    {
        #region public properties and methods
        public int TemplateId
        {
            get
            {
                return this.templateId;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
        }
        public string Template
        {
            get
            {
                return this.template;
            }
        }
        /// <summary>
        /// 最后更新日期
        /// </summary>
        public DateTime TimeUpdated
        {
            get
            {
                return this.timeUpdated;
            }
        }
        #endregion

        #region protected properties and methods

        /// <summary>
        /// 获取存储该对象的最后更新时间戳的存储过程名称
        /// </summary>
        protected override string TimeStampProc
        {
            get
            { 
                return "RENBELIX_Template_GetTimeStampByName"; 
            }
        }

        /// <summary>
        /// 获取本地文件的相对路径 (根据模板首先获得网站的物理路径， 再获取相对路径）
        /// </summary>
        /// <param name="host">Host</param>
        /// <returns>本地文件的相对路径</returns>
        protected override string GetFilePath(string host)
        {
            string filePath;

            // web模式，HttpContext.Current.Request.PhysicalApplicationPath
            System.Web.HttpContext context=System.Web.HttpContext.Current;
            // Outside a web request HttpContext.Current is null, so the root comes from
            // Utils.GetTemplatePath() instead of the application's physical path.
            if (null == context)
            {
                // Path.Combine puts separators between the three parts, so the root plus
                // "Templates" plus host "shop1" gives root\Templates\shop1.
                filePath = Path.Combine(Path.Combine(Utils.GetTemplatePath(), this.templatePath), host);
            }
            else
            {
                // The physical path is joined by plain concatenation, which relies on
                // PhysicalApplicationPath ending with a directory separator, as ASP.NET returns
                // it; with the defaults and host "shop1" the appended tail is "Templates\shop1".
                filePath = context.Request.PhysicalApplicationPath + Path.Combine(this.templatePath, host);
            }

            return filePath;
        }
        /// <summary>
        /// 根据关键字生成本地文件，并写到特定目录
        /// </summary>
        /// <param name="host">网站的标识</param>
        /// <param name="key">关键字</param>
        /// <param name="localFileSpec">本地文件路径</param>
        protected override void CreateFile(string host, object key, string localFileSpec)
        {
            // The key must be a string template name, or the cast throws InvalidCastException. Get
            // reads from the host's database and returns null when no row has that name, in which
            // case reading Template on the next line throws NullReferenceException.
            DbTemplate template = DbTemplate.Get(host, (string)key);
            // The text goes through the instance's delegate, so a writer passed to the
            // two-argument constructor replaces the default File.WriteAllText behaviour for every
            // file this instance creates.
            wtf(localFileSpec, template.Template);
        }
        
        #endregion

        #region private properties
        // 模板文件放置路径，相对于 Default.aspx的路径，比如模板文件"sitefooter.htm"，
        // 路径为"root/Templates/yourhost/sitefooter.htm"，那我设置为"Templates"即可,
        // 文件名称务必与模板Name一致，框架可以自动识别和更新。
        private string templatePath = "Templates";

        // 自定义写模板到本地文件的委托函数
        private WriteTemplateFile wtf = new WriteTemplateFile(WriteTemplateContent);

        #endregion
        
        #region constructors
        // 模板的相对路径设置使用默认的templatePath"Templates"
        public DbTemplate()
            : base()
        { }
        
        /// <summary>
        /// 初始化 DbTemplate 类的新实例
        /// </summary>
        /// <param name="templatePath">模板文件放置路径,默认使用"Templates"</param>
        public DbTemplate(string templatePath)
            : base()
        {
            // Only the folder changes here; wtf keeps its field-initialized default writer.
            this.templatePath = templatePath;
        }
        
        /// <summary>
        /// 初始化 DbTemplate 类的新实例
        /// </summary>
        /// <param name="templatePath">模板文件放置路径,默认使用"Templates"</param>
        /// <param name="wtf">自定义写模板到本地文件的委托函数</param>
        public DbTemplate(string templatePath, WriteTemplateFile wtf)
            : base()
        {
            // Both settings overwrite the values the field initializers assigned before this
            // constructor body ran.
            this.templatePath = templatePath;
            this.wtf = wtf;
        }
        
        /// <summary>
        /// 初始化 DbTemplate类 的新实例
        /// </summary>
        /// <param name="templateId">模板编号</param>
        /// <param name="name">模板名称</param>
        /// <param name="template">模板文件的内容</param>
        /// <param name="timeUpdated">最后更新时间</param>
        public DbTemplate(int templateId, string name, string template, DateTime timeUpdated)
        {
            // Only the data fields are filled here; field initializers still run, so templatePath
            // stays "Templates" and wtf stays the default writer. Get builds its result through
            // this constructor.
            this.templateId = templateId;
            this.name = name;
            this.template = template;
            this.timeUpdated = timeUpdated;
        }
        
        #endregion

        #region ILoadFromDataRow Members

        /// <summary>
        /// 使用 DataRow 中的数据初始化 DbTemplate 类的一个新实例
        /// </summary>
        /// <param name="row">要载入的 DataRow</param>
        /// <returns>若方法调用成功,则为 true；否则为 false</returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // Each column is cast directly, so a missing column throws ArgumentException and a
            // DBNull value throws InvalidCastException; when the method finishes it always returns
            // true, never false.
            this.templateId = (int)row["templateId"];
            this.name = (string)row["name"];
            this.template = (string)row["template"];
            this.timeUpdated = (DateTime)row["timeUpdated"];
            return true;
        }

        #endregion

        #region private fields
        // 当前对象数据存放到数据的模板编号
        private int templateId;
        // 当前对象的名称
        private string name;
        // 当前对象的模板内容
        private string template;
        // 当前对象的最后更新时间
        private DateTime timeUpdated;

        #endregion

        #region public static methods methods
        /// <summary>
        /// 获取 DbTemplate 一个实例（从 host 的请求获取）
        /// </summary>
        /// <param name="name">模板名称</param>
        /// <returns>DbTemplate 类的一个新实例</returns>
        public static DbTemplate Get(string name)
        {
            // Delegates to the two-argument overload using the host that SiteNavigation.GetHost()
            // returns.
            return DbTemplate.Get(SiteNavigation.GetHost(), name);
        }

        /// <summary>
        /// 获取 DbTemplate 一个实例
        /// </summary>
        /// <param name="host">网站标识</param>
        /// <param name="name">模板名称</param>
        /// <returns>DbTemplate 类的一个新实例</returns>
        public static DbTemplate Get(string host, string name)
        {
            Database database = DBController.CreateDatabase(host);
            // Enterprise Library's GetStoredProcCommand with parameter values discovers the
            // procedure's parameters and assigns the values in order, so name fills the first
            // parameter.
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Template_GetByName", name);

            DbTemplate template = null;
            // The using block disposes the reader even when one of the casts below throws.
            using (IDataReader dr = database.ExecuteReader(dbCommand))
            {
                // Only the first row is read. Any further rows with the same name are ignored, and
                // with no row the method returns null.
                if (dr.Read())
                    template = new DbTemplate(
                        (int)dr["templateId"],
                        (string)dr["name"],
                        (string)dr["template"],
                        (DateTime)dr["timeUpdated"]);
            }

            return template;
        }

        /// <summary>
        /// 根据自定义写模板到本地文件的委托函数
        /// </summary>
        /// <param name="fileSpec">本地绝对路径</param>
        /// <param name="templateContent">模板内容</param>
        private static void WriteTemplateContent(string fileSpec, string templateContent)
        {
            // WriteAllText creates the file or overwrites it completely, writing UTF-8 without a
            // byte order mark; the target directory must already exist, or
            // DirectoryNotFoundException is thrown.
            File.WriteAllText(fileSpec, templateContent);
        }

        /// <summary>
        /// 列表显示所有的模板对象
        /// </summary>
        /// <returns>
        /// 使用默认的数据表组织机制的RecordList
        /// </returns>
        public static List<DbTemplate> GetAll()
        {
            // 新建数据库对象(默认的)
            Database database = DBController.CreateDatabase();

            // 使用存储特定命令
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Template_GetAll");

            // 获取所有的数据
            DataSet dataSet = database.ExecuteDataSet(dbCommand);

            // Unlike Get(host, name), this method and Add, Update and Delete use the default
            // database from CreateDatabase() with no host. RecordList turns the first result table
            // into the returned list.
            return new RecordList<DbTemplate>(dataSet.Tables[0]);
        }

        /// <summary>
        /// 添加数据库中的一个template记录
        /// </summary>
        /// <param name="name">模板的名称</param>
        /// <param name="template">模板的内容</param>
        /// <returns>刚插入数据的自动编号</returns>
        public static int Add(string name, string template)
        {
            // 新建数据库对象(默认的)
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Template_Add", name, template);
            // The first column of the first row is taken as the new id; Convert.ToInt32 accepts
            // int or decimal values, and a null scalar (no row returned) becomes 0.
            return Convert.ToInt32(database.ExecuteScalar(dbCommand));
        }

        /// <summary>
        /// 修改一个template记录
        /// </summary>
        /// <param name="name">模板名称</param>
        /// <param name="template">模板文本</param>
        public static void Update(string name, string template)
        {
            // 新建数据库对象(默认的)
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Template_Update", name, template);
            // The row is identified by name, so this method cannot rename a template. The
            // affected-row count that ExecuteNonQuery returns is discarded, so the caller cannot
            // tell whether a row matched.
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// 删除一个template记录
        /// </summary>
        /// <param name="name">模板的名称</param>
        public static void Delete(string name)
        {
            // 新建数据库对象(默认的)
            Database database = DBController.CreateDatabase();

            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Template_Delete", name);
            // Deletes by name in the default database; the discarded row count means the caller
            // cannot tell whether such a row existed.
            database.ExecuteNonQuery(dbCommand);
        }

        #endregion


    }
}
