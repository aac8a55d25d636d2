using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Summary description for Address.
	/// </summary>
	[Serializable]	
	public class Address : ILoadFromDataRow
	{
		#region attributes
		private int addressId;
		private string firstName;
		private string lastName;
		private string companyName;
		private string address1;
		private string address2;
		private string city;
		private string state;
		private string zipcode;
		private string phone;
		private string phoneExt;
		private int countryId;
		private Country country;
		private bool isDefaultShipping;
		private bool isBilling = false;
		#endregion
		#region properties
		/// <summary>
		/// AddressId is set only by LoadFromDataRow, so it stays 0 on an address built with a
		/// constructor.
		/// </summary>
		public int AddressId{get{return addressId;}}
		public string FirstName{get{return firstName;}set{firstName=value;}}
		public string LastName{get{return lastName;}set{lastName=value;}}
		public string CompanyName{get{return companyName;}set{companyName=value;}}
		public string Address1{get{return address1;}set{address1=value;}}
		public string Address2{get{return address2;}set{address2=value;}}
		public string City{get{return city;}set{city=value;}}
		public string State{get{return state;}set{state=value;}}
		public string Zipcode{get{return zipcode;}set{zipcode=value;}}
		public string Phone{get{return phone;}set{phone=value;}}
		public string PhoneExt{get{return phoneExt;}set{phoneExt=value;}}
		/// <summary>
		/// There is no setter. CountryId changes only through the constructor, the Country setter
		/// or LoadFromDataRow.
		/// </summary>
		public int CountryId{get{return countryId;}}
		/// <summary>
		/// Setting a null Country leaves the old CountryId in place. Setting a non-null one keeps
		/// CountryId in step with it.
		/// </summary>
		public Country Country{get{return country;}set{country=value;if(null !=country)countryId=country.CountryId;}}
		public bool IsDefaultShipping{get{return isDefaultShipping;}}
		public bool IsBilling{get{return isBilling;}set{isBilling=value;}}
		#endregion
		#region constructors
		public Address(){}
		public Address(string firstName,string lastName,string companyName,string address1,string address2,string city,string state,string zipcode,
			int countryId,string phone,string phoneExt)
		{
			this.firstName=firstName;
			this.lastName=lastName;
			this.companyName=companyName;
			this.address1=address1;
			this.address2=address2;
			this.city=city;
			this.state=state;
			this.zipcode=zipcode;
			this.countryId=countryId;
			this.phone=phone;
			this.phoneExt=phoneExt;
		}
		#endregion

		#region ILoadFromDataRow Members

		public bool LoadFromDataRow(DataRow row)
		{
			// Direct casts throw if addressId or countryId is DBNull. The string columns read
			// through "as" become null instead.
			addressId = (int)row["addressId"];
			// isBilling and isDefaultShipping are optional columns. If a column is absent, the
			// field keeps its current value, which is false for a new object.
			if(row.Table.Columns.Contains("isBilling"))
				isBilling=(bool)row["isBilling"];
			if(row.Table.Columns.Contains("isDefaultShipping"))
				isDefaultShipping=(bool)row["isDefaultShipping"];
			this.firstName = row["firstName"] as string;
			this.lastName = row["lastName"] as string;
			this.companyName = row["companyName"] as string;
			// The database column "address" maps to Address1.
			this.address1 = row["address"] as string;
			this.address2 = row["address2"] as string;
			this.city = row["city"] as string;
			this.state = row["state"] as string;
			this.zipcode = row["zipcode"] as string;
			this.countryId = (int)row["countryId"];
			this.phone = row["phone"] as string;
			this.phoneExt = row["phoneExt"] as string;
			
			// Rows must come from a DataSet prepared by SetTableRelations. A row whose table is
			// not in any DataSet has a null DataSet here, so this line throws a
			// NullReferenceException.
			if(row.Table.DataSet.Relations.Contains("country_address"))
			{
				// Only the first matching parent Country row is used.
				country = new RecordList<Country>(row.GetParentRows("country_address"))[0];
			}
			else
			{
				throw new ApplicationException("Country data is expected when loading Address.");
			}
			return true;
		}

		/// <summary>
		/// Generate a string for this address that is compatible with Address fields.
		/// </summary>
		public override string ToString()
		{
            // Fields are joined in the same order as the constructor parameters, with CountryId as
            // a number rather than the country name. string.Join writes null fields as empty
            // strings, so 11 values always give 10 newlines.
            string[] values = {firstName, lastName, companyName, address1, address2, city, state, zipcode, countryId.ToString(), phone, phoneExt };
            return string.Join("\n", values);
		}

		public static int AddShippingAddress(
			string firstName,string lastName,string companyName,string address,string address2,
			string city,string state,string zipcode,int countryId,string phone,string phoneExt)
		{
			return AddShippingAddress(Utils.GetUserName(),firstName,lastName,companyName,address,address2,city,state,zipcode,countryId,phone,phoneExt);
		}

		public static int AddShippingAddress(string userName,
			string firstName,string lastName,string companyName,string address,string address2,
			string city,string state,string zipcode,int countryId,string phone,string phoneExt)
		{
			Database database = DBController.CreateDatabase();
			
			// Enterprise Library assigns these values by position, so their order must match the
			// procedure's parameter list, including the literal 0 in the second slot.
			DbCommand dbCommand = database.GetStoredProcCommand
				("RENBELIX_Address_Add",userName,0,firstName,lastName,companyName,address,address2,
				city,state,zipcode,countryId,phone,phoneExt);
			
			object result = database.ExecuteScalar(dbCommand);
			// If the procedure returns no value, result is null and ToString throws here.
			return int.Parse(result.ToString());

		}

		public static Address[] GetShippingAddresses()
		{
			return GetShippingAddresses(Utils.GetUserName());
		}

		public static Address[] GetShippingAddresses(string userName)
		{
			Database database = DBController.CreateDatabase();
			
			DbCommand dbCommand = database.GetStoredProcCommand
				("RENBELIX_Address_GetShipping",userName);

			DataSet ds = database.ExecuteDataSet(dbCommand);
			// The procedure's result sets must come in the order address, then country, for these
			// relations to be valid.
			SetTableRelations(ds, 0);
			RecordList<Address> list = new RecordList<Address>(ds.Tables[0]);
			return list.ToArray();
		}

		/// <summary>
		/// Set the relationships between datatables correctly in DataSet. Caller is responsible for making sure
		/// the tables are in correct order.
		/// </summary>
		/// <param name="ds">DataSet that contains all the related tables.</param>
		/// <param name="startTableIndex">DataSet index pointing to the first table of a series of tables that are related. Any other tables in the DataSet are ignore and considered independent.</param>
		/// <returns>The tableIndex pointing to the next table unrelated to the series.</returns>
		public static int SetTableRelations(DataSet ds, int startTableIndex)
		{
			// The tables must be in this order: the address table at startTableIndex and the
			// country table right after it. Example: with a start of 0, tables 0 and 1 are renamed
			// and 2 is returned.
			int tableIndex = startTableIndex;			
			ds.Tables[tableIndex++].TableName="Address";
			ds.Tables[tableIndex++].TableName="Country";
			// The relation runs from parent Country.CountryId to child Address.CountryId.
			// LoadFromDataRow throws unless a relation with exactly the name "country_address"
			// exists.
			ds.Relations.Add("country_address",ds.Tables["Country"].Columns["CountryId"],ds.Tables["Address"].Columns["CountryId"]);
			return tableIndex;
		}

		public static void Delete(int addressId)
		{
			Database database = DBController.CreateDatabase();
			
			DbCommand dbCommand = database.GetStoredProcCommand
				("RENBELIX_Address_Delete",addressId);
			
			database.ExecuteNonQuery(dbCommand);

		}

		public static void Update(int addressId,
			bool isDefaultShipping,string firstName,string lastName,string companyName,string address,string address2,
			string city,string state,string zipcode,int countryId,string phone,string phoneExt)
		{
			Database database = DBController.CreateDatabase();
			
			DbCommand dbCommand = database.GetStoredProcCommand
				("RENBELIX_Address_Update",addressId,isDefaultShipping,firstName,lastName,companyName,address,address2,
				city,state,zipcode,countryId,phone,phoneExt);
			
			database.ExecuteNonQuery(dbCommand);
		}

		public static void SetDefault(int addressId)
		{
			Database database = DBController.CreateDatabase();
			
			DbCommand dbCommand = database.GetStoredProcCommand
				("RENBELIX_Address_SetDefault",addressId);
			
			database.ExecuteNonQuery(dbCommand);
		}

		/// <summary>
		/// Get the official state name for an US or Canadian address. For other countries pass through.
		/// </summary>
		public static string GetStandardStateName(Address address)
		{
			// A null address throws a NullReferenceException here.
			return GetStandardStateName(address.State,address.CountryId);
		}

		/// <summary>
		/// Get the standard state/province name from an arbitrary description. For other countries pass through.
		/// </summary>
		public static string GetStandardStateName(string state, int countryId)
		{
			if(1==countryId)//US
			{
				// Matching ignores case but not surrounding spaces, so " Texas" throws. A null
				// state throws for US and Canada, while other countries pass null through
				// unchanged.
				switch(state.ToLower())
				{
						//	- Army/Fleet "State" Codes. 
						//		(AA) Armed Forces Americas (except Canada) 
						//		(AE) Armed Forces Europe, the Middle East, and Canada 
						//		(AP) Armed Forces Pacific 
					case "aa":
						return "AA";
					case "ap":
						return "AP";
					case "ae":
						return "AE";
						
						// U.S. states and territories (including uninhabited possessions). 
						//		(AL) Alabama 
						//		(AK) Alaska 
						//		(AR) Arkansas 
						//		(AS) American Samoa (territory) 
						//		(AZ) Arizona 
						//		(CA) California 
						//		(CO) Colorado 
						//		(CT) Connecticut 
						//		(DC) District of Columbia 
						//		(DE) Delaware 
						//		(FM) Federated States of Micronesia (country under free association with the U.S.) 
						//		(FL) Florida 
						//		(GA) Georgia 
						//		(GU) Guam (territory) 
						//		(HI) Hawaii 
						//		(IA) Iowa 
						//		(ID) Idaho 
						//		(IL) Illinois 
						//		(IN) Indiana 
						//		(KS) Kansas 
						//		(KY) Kentucky 
						//		(LA) Louisiana 
						//		(ME) Maine 
						//		(MH) Marshall Islands (country under free association with the U.S.) 
						//		(MD) Maryland 
						//		(MA) Massachusetts 
						//		(MI) Michigan 
						//		(MN) Minnesota 
						//		(MS) Mississippi 
						//		(MO) Missouri 
						//		(MT) Montana 
						//		(NE) Nebraska 
						//		(NV) Nevada 
						//		(NH) New Hampshire 
						//		(NJ) New Jersey 
						//		(NM) New Mexico 
						//		(NY) New York 
						//		(NC) North Carolina 
						//		(ND) North Dakota 
						//		(MP) Northern Mariana Islands (commonwealth) 
						//		(OH) Ohio 
						//		(OK) Oklahoma 
						//		(OR) Oregon 
						//		(PW) Palau (country under free association with the U.S.) 
						//		(PA) Pennsylvania 
						//		(PR) Puerto Rico (commonwealth) 
						//		(RI) Rhode Island 
						//		(SC) South Carolina 
						//		(SD) South Dakota 
						//		(TN) Tennessee 
						//		(TX) Texas 
						//		(UT) Utah 
						//		(VT) Vermont 
						//		(VI) Virgin Islands (territory) 
						//		(VA) Virginia 
						//		(WA) Washington 
						//		(WV) West Virginia 
						//		(WI) Wisconsin 
						//		(WY) Wyoming 
					case "alabama":
					case "al":
						return "AL";
					case "alaska":
					case "ak":
						return "AK";
					case "arkansas":
					case "ar":
						return "AR";
					// For AS, FM, GU, MH, MP, PW and VI only the full name is matched. Their
					// two-letter codes fall to the default case and throw.
					case "american samoa":
						return "AS";
					case "arizona":
					case "az":
						return "AZ";
					case "california":
					case "ca":
						return "CA";
					case "colorado":
					case "co":
						return "CO";
					case "connecticut":
					case "ct":
						return "CT";
					case "district of columbia":
					case "dc":
						return "DC";
					case "delaware":
					case "de":
						return "DE";
					case "federated states of micronesia":
						return "FM";
					case "florida":
					case "fl":
						return "FL";
					case "georgia":
					case "ga":
						return "GA";
					case "guam":
						return "GU";
					case "hawaii":
					case "hi":
						return "HI";
					case "iowa":
					case "ia":
						return "IA";
					case "idaho":
					case "id":
						return "ID";
					case "illinois":
					case "il":
						return "IL";
					case "indiana":
					case "in":
						return "IN";
					case "kansas":
					case "ks":
						return "KS";
					case "kentucky":
					case "ky":
						return "KY";
					case "louisiana":
					case "la":
						return "LA";
					case "maine":
					case "me":
						return "ME";
					case "marshall islands":
						return "MH";
					case "maryland":
					case "md":
						return "MD";
					case "massachusetts":
					case "ma":
						return "MA";
					case "michigan":
					case "mi":
						return "MI";
					case "minnesota":
					case "mn":
						return "MN";
					case "mississippi":
					case "ms":
						return "MS";
					case "missouri":
					case "mo":
						return "MO";
					case "montana":
					case "mt":
						return "MT";
					case "nebraska":
					case "ne":
						return "NE";
					case "nevada":
					case "nv":
						return "NV";
					case "new hampshire":
					case "nh":
						return "NH";
					case "new jersey":
					case "nj":
						return "NJ";
					case "new mexico":
					case "nm":
						return "NM";
					case "new york":
					case "ny":
						return "NY";
					case "north carolina":
					case "nc":
						return "NC";
					case "north dakota":
					case "nd":
						return "ND";
					case "northern mariana islands":
						return "MP";
					case "ohio":
					case "oh":
						return "OH";
					case "oklahoma":
					case "ok":
						return "OK";
					case "oregon":
					case "or":
						return "OR";
					case "palau":
						return "PW";
					case "pennsylvania":
					case "pa":
						return "PA";
					case "puerto rico":
					case "pr":
						return "PR";
					case "rhode island":
					case "ri":
						return "RI";
					case "south carolina":
					case "sc":
						return "SC";
					case "south dakota":
					case "sd":
						return "SD";
					case "tennessee":
					case "tn":
						return "TN";
					case "texas":
					case "tx":
						return "TX";
					case "utah":
					case "ut":
						return "UT";
					case "vermont":
					case "vt":
						return "VT";
					case "virgin islands":
						return "VI";
					case "virginia":
					case "va":
						return "VA";
					case "washington":
					case "wa":
						return "WA";
					case "west virginia":
					case "wv":
						return "WV";
					case "wisconsin":
					case "wi":
						return "WI";
					case "wyoming":
					case "wy":
						return "WY";
					// Any US value not listed here throws instead of passing through.
					default:
						throw new ApplicationException("Bad state code");
				}
			}
			else if(11==countryId)//Canada
			{
				switch(state.ToLower())
				{
						// Canadian provinces and territories: 
						//		(AB) Alberta 
						//		(BC) British Columbia 
						//		(MB) Manitoba 
						//		(NB) New Brunswick 
						//		(NL) Newfoundland and Labrador 
						//		(NT) Northwest Territories 
						//		(NS) Nova Scotia 
						//		(NU) Nunavut 
						//		(ON) Ontario 
						//		(PE) Prince Edward Island 
						//		(QC) Quebec 
						//		(SK) Saskatchewan 
						//		(YT) Yukon Territory 
					case "alberta":
					case "ab":
						return "AB";
					case "british columbia":
					case "bc":
						return "BC";
					case "manitoba":
					case "mb":
						return "MB";
					case "new brunswick":
					case "nb":
						return "NB";
					case "newfoundland and labrador":
					case "nl":
						return "NL";
					case "northwest territories":
					case "nt":
						return "NT";
					case "nova scotia":
					case "ns":
						return "NS";
					case "nunavut":
					case "nu":
						return "NU";
					case "ontario":
					case "on":
						return "ON";
					case "prince edward island":
					case "pe":
						return "PE";
					case "quebec":
					case "qc":
						return "QC";
					case "saskatchewan":
					case "sk":
						return "SK";
					// Both "yukon" and "yukon territory" map to YT.
					case "yukon":
					case "yukon territory":
					case "yt":
						return "YT";
					default:
						throw new ApplicationException("Bad state code");
				}
			}
			else//Other countries are left unchanged.
			{
				return state;
			}
		}

		#endregion
	}
}
