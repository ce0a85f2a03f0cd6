/*
 * Reads student rows from a SQL Server database named by the "Test" connection string and sends
 * them to callers as JSON. Each web method opens its own connection, maps each row's columns onto
 * a Student, serializes the result with JavaScriptSerializer and writes it straight to the HTTP
 * response instead of returning it. GetAllStudents sends the whole table as an array, while
 * GetStudents sends one object for a given id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Script.Serialization;

namespace WebApplication1
{
    /// <summary>
    /// Property names are emitted unchanged as the JSON keys, so renaming one changes the output
    /// format.
    /// </summary>
    public class Student
    {
        public int id { get; set; }
        public string name { get; set; }
        public string city { get; set; }
        public string gender { get; set; }
    }

    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class StudentServiceasmx : System.Web.Services.WebService
    {

        [WebMethod]

        public void GetAllStudents()
        {
            List<Student> lstStudents = new List<Student>();

            // If no "Test" entry is configured, the indexer yields null and this line throws.
            string cn = ConfigurationManager.ConnectionStrings["Test"].ConnectionString;
            using (SqlConnection con = new SqlConnection(cn))
            {
                SqlCommand cmd = new SqlCommand("select * from students",con);
                con.Open();
                SqlDataReader rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    Student obj = new Student();
                    obj.id = Convert.ToInt32(rd["id"]);
                    obj.name = rd["Name"].ToString();
                    obj.gender = rd["gender"].ToString();
                    obj.city = rd["city"].ToString();

                    lstStudents.Add(obj);
                }

                JavaScriptSerializer sri = new JavaScriptSerializer();
                // An empty table produces "[]".
                Context.Response.Write(sri.Serialize(lstStudents));

            }
        }

        [WebMethod]

        public void GetStudents(int id)
        {
            // When no row matches, this default object is sent as id 0 with null name, city and
            // gender; when several match, the last row read wins.
            Student obj = new Student();
            string cn = ConfigurationManager.ConnectionStrings["Test"].ConnectionString;
            using (SqlConnection con = new SqlConnection(cn))
            {
                // The id is bound as a parameter rather than concatenated into the SQL text.
                SqlCommand cmd = new SqlCommand("select * from students where id=@id", con);
                SqlParameter pm = new SqlParameter();
                pm.ParameterName = "@id";
                pm.Value = id;
                cmd.Parameters.Add(pm);
                
                con.Open();
                SqlDataReader rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    obj.id = Convert.ToInt32(rd["id"]);
                    obj.name = rd["Name"].ToString();
                    obj.gender = rd["gender"].ToString();
                    obj.city = rd["city"].ToString();
                }

                JavaScriptSerializer sri = new JavaScriptSerializer();
                Context.Response.Write(sri.Serialize(obj));

            }
        }

    }

}
