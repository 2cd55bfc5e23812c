/*
 * Maintains the plugins table and builds bindable lists from it. Insert upserts one plugin by name
 * from a Hashtable, then marks every other row unchecked, so at most the row just written stays
 * checked. Select counts rows by name for that insert-or-update choice, and SelectIsCheck returns
 * the checked rows. SelectList splits all rows by type into the maya and dsmax lists of a new
 * PluginsM. Every query method catches its own exceptions and returns whatever it has built so
 * far.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace RenderClient.Module
{
    public class PluginsM : BaseModel,System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The field is named after its item type. Inside this class, mayaM can mean either the
        /// field or the type, and SelectList adds to result.mayaM, which is the field of the new
        /// instance.
        /// </summary>
        private ObservableCollection<mayaM> mayaM = new ObservableCollection<mayaM>();
        public ObservableCollection<mayaM> maya
        {
            get { return mayaM; }
            set
            {
                mayaM = value;
                OnPropertyChanged("maya");
            }
        }

        private ObservableCollection<dsmaxM> dsmaxM = new ObservableCollection<dsmaxM>();

        public ObservableCollection<dsmaxM> dsmax
        {
            get { return dsmaxM; }
            set
            {
                dsmaxM = value;
                OnPropertyChanged("dsmax");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }

        }

        /// <summary>
        /// Expects the keys path, name, tpyeDb and ischeck; a missing key becomes an empty string
        /// through Convert.ToString. Errors anywhere are caught, and the method returns normally.
        /// </summary>
        public void Insert( Hashtable ht)
        {
            try
            {
                
                string path = Convert.ToString(ht["path"]);
                string name = Convert.ToString(ht["name"]);
                string typeDb = Convert.ToString(ht["tpyeDb"]);
                string ischeck = Convert.ToString(ht["ischeck"]);
                // Select adds @name without clearing, so the list is cleared first so that it
                // holds only that parameter.
                ClearParameters();
                if (Select(name) == 0)
                {
                    ClearParameters();//插入
                    AddParameter("@path", path);
                    AddParameter("@name", name);
                    AddParameter("@type", typeDb);
                    AddParameter("@ischeck", ischeck);
                    ExecuteNonQuery("INSERT INTO plugins(path,name,type,ischeck) VALUES (@path,@name,@type,@ischeck)");
                    //设置全部为 Flase 
                    AddParameter("@name", name);
                    // ischeck is stored as the text 'True' or 'False', which is what SelectIsCheck
                    // matches. This statement clears the flag on every row except the one just
                    // named.
                    ExecuteNonQuery("update plugins set ischeck='False' where name not in (@name)");
                }
                else
                {
                    ClearParameters(); //修改  
                    AddParameter("@path", path);
                    AddParameter("@name", name);
                    AddParameter("@type", typeDb);
                    AddParameter("@ischeck", ischeck);
                    ExecuteNonQuery("UPDATE plugins SET path  = @path ,type = @type,ischeck = @ischeck  WHERE name = @name ");
                    //设置全部为 Flase 
                    AddParameter("@name", name);
                    // Same reset as in the insert branch, so after an update too only the named
                    // row can remain checked.
                    ExecuteNonQuery("update plugins set ischeck='False' where name not in (@name)");

                }
            }
            catch (Exception EX)
            {

            }
        }

        /// <summary>
        /// Returns the number of rows with this name. On error it returns 0, which makes Insert
        /// insert.
        /// </summary>
        public int Select(string name)
        {
            DataTable dataTable = new DataTable();
            try
            {
                AddParameter("@name", name);
                dataTable = ExecuteQuery("Select * from  plugins where name =@name");
            }
            catch (Exception EX)
            {
            }
            return dataTable.Rows.Count;
        }

        /// <summary>
        /// Returns the rows whose ischeck text is exactly 'True', or an empty table if the query
        /// throws.
        /// </summary>
        public DataTable SelectIsCheck()
        {
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = ExecuteQuery("Select * from  plugins where ischeck ='True'");
            }
            catch (Exception EX)
            {
            }
            return dataTable;
        }


        /// <summary>
        /// Builds and returns a new PluginsM rather than filling this one. The type value is not
        /// copied onto the items, and on error the lists hold the rows read so far.
        /// </summary>
        public PluginsM SelectList()
        {
            PluginsM result = new PluginsM();
            DataTable dataTable = new DataTable();
            try
            {
                dataTable = ExecuteQuery("Select * from  plugins");
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // The type values "0" and "1" match the typeDb that Insert writes. Rows of any
                    // other type are skipped.
                    if (Convert.ToString(dataTable.Rows[i]["type"]).Equals("0"))
                    {
                        mayaM plugin = new mayaM();
                        plugin.name = Convert.ToString(dataTable.Rows[i]["name"]);
                        plugin.ischeck = Convert.ToString(dataTable.Rows[i]["ischeck"]);
                        plugin.path = Convert.ToString(dataTable.Rows[i]["path"]);
                        result.mayaM.Add(plugin);
                    }else if (Convert.ToString(dataTable.Rows[i]["type"]).Equals("1"))
                    {
                        dsmaxM plugin = new dsmaxM();
                        plugin.name = Convert.ToString(dataTable.Rows[i]["name"]);
                        plugin.ischeck = Convert.ToString(dataTable.Rows[i]["ischeck"]);
                        plugin.path = Convert.ToString(dataTable.Rows[i]["path"]);
                        result.dsmaxM.Add(plugin);
                    }
                }
            }
            catch (Exception EX)
            {
            }
            return result;
        }
    }
}
