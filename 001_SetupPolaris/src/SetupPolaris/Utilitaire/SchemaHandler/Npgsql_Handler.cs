/*
 * Reads the public schema of a PostgreSQL database into InfoTables through a fixed sequence of
 * catalog queries on one connection. Tables and views are added first, so later passes can find
 * them by lower-cased name and attach columns, primary keys, key columns, foreign keys and indexes
 * to them. Key-column rows are grouped by constraint name into a dictionary, and the foreign-key
 * pass depends on it to resolve both sides of each relation, so that query must run first. Each
 * foreign key is recorded twice: once on the referencing table and once on the referenced table.
 * The non-primary indexes are then passed to AddContrainte; an exception there makes the method
 * return false, while failures elsewhere propagate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SetupPolaris.Utilitaire.RepCommon;

namespace SetupPolaris.Utilitaire.SchemaHandler
{
    public class Npgsql_Handler : ISchemaHandler
    {
		#region Static

		/// <summary>
		/// Matches both full rule names and one-letter codes, ignoring letter case; the foreign-key
		/// query supplies the letters. "a" and any unrecognised text both give NoAction.
		/// </summary>
		static public ActionRule ConvertToActionRule(string Action)
		{
			switch (Action.ToLower())
			{
				case "cascade":
				case "c": return ActionRule.Cascade;
				case "set null":
				case "n": return ActionRule.SetToNull;
				case "set default":
				case "d": return ActionRule.SetToDefault;
				case "restrict":
				case "r": return ActionRule.Restrict;
				case "no action":
				case "a":
				default: return ActionRule.NoAction;
			}
		}

		/// <summary>
		/// Matches full names and one-letter codes, ignoring letter case; "u" and any other text
		/// fall through to None.
		/// </summary>
		static public RelationType ConvertToRelationType(string Type)
		{
			switch (Type.ToLower())
			{
				case "full":
				case "f": return RelationType.Full;
				case "partial":
				case "p": return RelationType.Partial;
				case "none":
				case "u":
				default: return RelationType.None;
			}
		}

        /// <summary>
        /// A column read as the text an untyped reader gives: null for NULL, an array's elements
        /// separated by spaces (indkey), any other value converted (digits, True/False).
        /// </summary>
        static string GetText(IDataReader Reader, string Column)
        {
            object Value = Reader.GetValue(Reader.GetOrdinal(Column));
            if (Value is DBNull)
                return null;
            // Joins the elements with single spaces, which the index pass splits on, so an index
            // key of {1,3} becomes "1 3".
            if (Value is Array)
                return string.Join(" ", ((IEnumerable)Value).Cast<object>());
            return Convert.ToString(Value);
        }

        #endregion

        #region Schema

        /// <summary>
        /// One row of key_column_usage; rows are grouped by constraint name in key_dico.
        /// </summary>
        private class _infoKey
        {
            public string Key_name;
            public string Table_Name;
            public string Column_Name;
        }

        /// <summary>
        /// infoTables must already exist; entries are appended to it and nothing already in it is
        /// cleared. The connection must be open because the commands are executed directly.
        /// </summary>
        public bool ComputeSchema(ref InfoTables infoTables, IDbConnection Connection)
        {
            IDbCommand cmd;
            IDataReader Reader;

			cmd = Connection.CreateCommand();
            // Names are lower-cased here and in every later pass, so that ReturnObject lookups
            // match.
            cmd.CommandText = "select tablename, tableowner FROM pg_catalog.pg_tables WHERE schemaname = 'public'";
			Reader = cmd.ExecuteReader();
			try
			{
				while (Reader.Read())
				{
					InfoTable infoTable = new InfoTable();
                    infoTable.Table = Reader.GetString(Reader.GetOrdinal("tablename")).ToLower();
                    infoTable.Owner = Reader.GetString(Reader.GetOrdinal("tableowner")).ToLower();
					infoTable.TypeTable = TypeTable.Table;
					// Cle is left unset for tables, so the key-column pass can recognise a table
					// whose primary key it has not yet seen.
					infoTable.ClePrimaire.Unique = true;
					infoTables.Add(infoTable);
				}
			}
			finally
			{
				Reader.Close();
			}

			cmd = Connection.CreateCommand();
			cmd.CommandText = "SELECT c.relname AS tablename FROM pg_class c LEFT JOIN pg_namespace n ON n.oid = c.relnamespace WHERE c.relkind = 'v'::\"char\" AND n.nspname = 'public' ";
			Reader = cmd.ExecuteReader();
			try
			{
				while (Reader.Read())
				{
					InfoTable infoTable = new InfoTable();
                    infoTable.Table = Reader.GetString(Reader.GetOrdinal("tablename")).ToLower();
					infoTable.TypeTable = TypeTable.View;
					// Views get an empty, non-null key name; it matches no constraint name, so the
					// key-column pass never adds columns to a view's key.
					infoTable.ClePrimaire.Cle = "";
					infoTable.ClePrimaire.Index = new int[0];
					infoTable.ClePrimaire.Unique = true;
					infoTables.Add(infoTable);
				}
			}
			finally
			{
				Reader.Close();
			}

			cmd = Connection.CreateCommand();
            // udt_name gives the internal type name, for example int4 or varchar, rather than the
            // SQL-standard name.
            cmd.CommandText = "select table_name, column_name, is_nullable, udt_name, numeric_precision, numeric_scale, character_maximum_length FROM information_schema.columns WHERE table_catalog = current_database() AND table_schema = 'public'";
			Reader = cmd.ExecuteReader();
			try
			{
				while (Reader.Read())
				{
                    InfoTable infoTable = infoTables.ReturnObject(Reader.GetString(Reader.GetOrdinal("table_name")).ToLower());
					if (infoTable != null)
					{
						DescriptionChamp descChamp = new DescriptionChamp();
                        descChamp.Nom = Reader.GetString(Reader.GetOrdinal("column_name")).ToLower();
                        if (Reader.GetString(Reader.GetOrdinal("is_nullable")).ToLower() == "yes")
                            descChamp.NotNull = true;
                        else
                            descChamp.NotNull = false;

                        descChamp.TypeChamp = Reader.GetString(Reader.GetOrdinal("udt_name")).ToLower();
						if (descChamp.TypeChamp.ToLower() == "numeric")
						{
                            int prec = Convert.ToInt32(GetText(Reader, "numeric_precision"));
                            int scal = Convert.ToInt32(GetText(Reader, "numeric_scale"));
							// Worked example: numeric(10,2) gives 10 + 2/100 = 10.02. An
							// unconstrained numeric has NULL precision and scale, which GetText
							// returns as null and Convert.ToInt32 turns into 0.
							descChamp.Taille = prec + (decimal)scal / 100;
						}
						else
						{
                            string strEncode = GetText(Reader, "character_maximum_length");
							if ((strEncode == "") || (strEncode == null))
							{
                                // Uses integer division, so int4 with precision 32 gives 4 and
                                // int8 gives 8. Types with neither a length nor a precision, such
                                // as text or date, get 0.
                                descChamp.Taille = Convert.ToInt32(GetText(Reader, "numeric_precision")) / 8;
							}
							else
							{
								descChamp.Taille = Convert.ToInt32(strEncode);
							}
						}
						infoTable.Champs.Add(descChamp);
					}
				}
			}
			finally
			{
				Reader.Close();
			}

			cmd = Connection.CreateCommand();
            // Only the constraint name is recorded here; its columns are filled in by the next
            // pass. A constraint whose table was not loaded is skipped by the null check.
            cmd.CommandText = "select c.conname, r.relname FROM pg_catalog.pg_constraint AS c LEFT JOIN pg_catalog.pg_class AS r ON (r.oid = c.conrelid) WHERE c.contype = 'p'";
			Reader = cmd.ExecuteReader();
			try
			{
				while (Reader.Read())
				{
                    InfoTable infoTable = infoTables.ReturnObject(Reader.GetString(Reader.GetOrdinal("relname")).ToLower());
					if (infoTable != null)
					{
                        infoTable.ClePrimaire.Cle = Reader.GetString(Reader.GetOrdinal("conname")).ToLower();
					}
				}
			}
			finally
			{
				Reader.Close();
			}

            // Maps each constraint name to its columns in key order; this map is the only source
            // of columns for the foreign-key pass.
            Dictionary<string, List<_infoKey>> key_dico = new Dictionary<string, List<_infoKey>>();

			cmd = Connection.CreateCommand();
            // The ORDER BY applies across all constraints, but each constraint's own rows still
            // arrive in ordinal order, so every list in key_dico is in key order.
            cmd.CommandText = "select constraint_name, table_name, column_name from information_schema.key_column_usage where constraint_catalog = current_database() AND constraint_schema = 'public' ORDER BY ordinal_position";
			Reader = cmd.ExecuteReader();
			try
			{
				while (Reader.Read())
				{
                    _infoKey key = new _infoKey();
                    key.Key_name = Reader.GetString(Reader.GetOrdinal("constraint_name")).ToLower().Trim();
                    key.Table_Name = Reader.GetString(Reader.GetOrdinal("table_name")).ToLower();
                    key.Column_Name = Reader.GetString(Reader.GetOrdinal("column_name")).ToLower();
                    if (key_dico.ContainsKey(key.Key_name))
                    {
                        key_dico[key.Key_name].Add(key);
                    }
                    else
                    {
                        key_dico.Add(key.Key_name, new List<_infoKey>(new _infoKey[] {key}));
                    }

					InfoTable infoTable = infoTables.ReturnObject(key.Table_Name);
					if (infoTable != null)
					{
						// A table with no primary key still has a null Cle at this point, so the
						// first key constraint listed for it, of any kind, is taken as its key.
						if ((infoTable.ClePrimaire.Cle == key.Key_name) || (infoTable.ClePrimaire.Cle == null))
						{
							List<int> posList = new List<int>();
							if(infoTable.ClePrimaire.Index != null)
								posList.AddRange(infoTable.ClePrimaire.Index);
                            // ReturnPos gives the column's position in Champs, which the column
                            // pass filled in query order; a key on the first and third columns
                            // ends with Index {0, 2}.
                            posList.Add(infoTable.Champs.ReturnPos(key.Column_Name));
							infoTable.ClePrimaire.Cle = key.Key_name;
							infoTable.ClePrimaire.Index = posList.ToArray();
						}
					}
				}
			}
			finally
			{
				Reader.Close();
			}

			cmd = Connection.CreateCommand();
			// Each row gives a foreign key's name, the name of the primary or unique constraint on
			// the referenced table whose columns equal the referenced columns, and the match,
			// update and delete codes as single letters.
			cmd.CommandText = "SELECT "
				+ "con.conname::information_schema.sql_identifier AS constraint_name, "
                + "pkc.conname::information_schema.sql_identifier AS unique_constraint_name, "
				+ "con.confmatchtype::information_schema.character_data AS match_option, "
				+ "con.confupdtype::information_schema.character_data AS update_rule,  "
				+ "con.confdeltype::information_schema.character_data AS delete_rule "
				+ "FROM pg_namespace ncon "
				+ "JOIN pg_constraint con ON ncon.oid = con.connamespace "
				+ "JOIN pg_class c ON con.conrelid = c.oid "
				+ "LEFT JOIN (pg_constraint pkc JOIN pg_namespace npkc ON pkc.connamespace = npkc.oid) "
                + "ON con.confrelid = pkc.conrelid "
                + "AND information_schema._pg_keysequal(con.confkey, pkc.conkey) "
				+ "WHERE c.relkind = 'r'::\"char\" AND con.contype = 'f'::\"char\" "
                + "AND ((pkc.contype = ANY (ARRAY['p'::\"char\", 'u'::\"char\"])) OR pkc.contype IS NULL) "
				+ "AND ncon.nspname = 'public' AND npkc.nspname = 'public'";
			Reader = cmd.ExecuteReader();
			try
			{
				while (Reader.Read())
				{
                    string constraint_name = Reader.GetString(Reader.GetOrdinal("constraint_name")).ToLower().Trim();
                    if (!key_dico.ContainsKey(constraint_name))
                    {
                        // This exception is not caught inside the method, so it propagates to the
                        // caller instead of producing a false result.
                        throw new Exception(string.Format("Clé «{0}» manquante !", constraint_name));
                    }
                    List<_infoKey> infoForeignKey = key_dico[constraint_name];
                    InfoTable infoForeignTable = infoTables.ReturnObject(infoForeignKey[0].Table_Name);
                    // Both position lists come from key_dico in key order, so foreignPosList[i]
                    // refers to primaryPosList[i].
                    List<_infoKey> infoPrimaryKey = key_dico[Reader.GetString(Reader.GetOrdinal("unique_constraint_name")).ToLower()];
                    InfoTable infoPrimaryTable = infoTables.ReturnObject(infoPrimaryKey[0].Table_Name);
					List<int> foreignPosList = new List<int>();
                    foreach (_infoKey key in infoForeignKey)
					{
                        foreignPosList.Add(infoForeignTable.Champs.ReturnPos(key.Column_Name));
					}
					List<int> primaryPosList = new List<int>();
                    foreach (_infoKey key in infoPrimaryKey)
					{
                        primaryPosList.Add(infoPrimaryTable.Champs.ReturnPos(key.Column_Name));
					}

                    ActionRule updAct = ConvertToActionRule(Reader.GetString(Reader.GetOrdinal("update_rule")));
                    ActionRule delAct = ConvertToActionRule(Reader.GetString(Reader.GetOrdinal("delete_rule")));
                    RelationType relType = ConvertToRelationType(Reader.GetString(Reader.GetOrdinal("match_option")));

					DescriptionRelation descRel = new DescriptionRelation();
                    // Upward relation on the referencing table: Index holds its own columns, and
                    // ForeignTable and ForeignIndex point to the referenced table.
                    descRel.Name = infoForeignKey[0].Key_name;
                    descRel.ForeignTable = infoPrimaryKey[0].Table_Name;
                    descRel.TypeUpdate = updAct;
                    descRel.TypeDelete = delAct;
                    descRel.TypeRelation = relType;
					descRel.Index = foreignPosList.ToArray();
					descRel.ForeignIndex = primaryPosList.ToArray();

					infoForeignTable.RelationMontante.Add(descRel);

					// Downward mirror on the referenced table: the same name and rules, with Index
					// and ForeignIndex swapped and ForeignTable naming the referencing table.
					descRel = new DescriptionRelation();
                    descRel.Name = infoForeignKey[0].Key_name;
                    descRel.ForeignTable = infoForeignKey[0].Table_Name;
                    descRel.TypeUpdate = updAct;
                    descRel.TypeDelete = delAct;
                    descRel.TypeRelation = relType;
					descRel.Index = primaryPosList.ToArray();
					descRel.ForeignIndex = foreignPosList.ToArray();
					infoPrimaryTable.RelationDescendante.Add(descRel);
				}
			}
			finally
			{
				Reader.Close();
			}

			cmd = Connection.CreateCommand();
			// Primary-key indexes are excluded because the earlier passes already describe the
			// primary key.
			cmd.CommandText = @"SELECT c.relname AS tablename, i.relname AS indexname, x.indkey, x.indisunique FROM pg_index x JOIN pg_class c ON c.oid = x.indrelid JOIN pg_class i ON i.oid = x.indexrelid LEFT JOIN pg_namespace n ON n.oid = c.relnamespace LEFT JOIN pg_tablespace t ON t.oid = i.reltablespace WHERE c.relkind = 'r'::""char"" AND i.relkind = 'i'::""char"" AND n.nspname = 'public' AND x.indisprimary = false";
			Reader = cmd.ExecuteReader();
			try
			{
				Dictionary<string, DescriptionCle> cleDico = new Dictionary<string, DescriptionCle>();
				while (Reader.Read())
				{
                    InfoTable infoTable = infoTables.ReturnObject(Reader.GetString(Reader.GetOrdinal("tablename")).ToLower());
					if (infoTable != null)
					{
						DescriptionCle descCle = new DescriptionCle();
                        descCle.Cle = Reader.GetString(Reader.GetOrdinal("indexname")).ToLower();
                        // indisunique arrives as a boolean, which GetText gives as True or False.
                        descCle.Unique = Convert.ToBoolean(GetText(Reader, "indisunique"));
						List<int> posList = new List<int>();
                        foreach (string pos in GetText(Reader, "indkey").Split(' '))
						{
							// For example, an indkey of "1 3" becomes {0, 2}. A 0 entry, which
							// PostgreSQL uses for an expression column, becomes -1.
							posList.Add(Convert.ToInt32(pos) - 1);//Index Postgre donné à partir de 1
						}
						descCle.Index = posList.ToArray();
						infoTable.Index.Add(descCle);
						// cleDico collects every index by name so that AddContrainte can process
						// them all together after the loop.
						cleDico.Add(descCle.Cle, descCle);
					}
				}
				try
				{
                    // Only whether this constructor throws matters here; on any exception the
                    // method returns false after the finally block closes the reader, and the
                    // tables already filled stay in infoTables.
                    new AddContrainte(cleDico);
				}
				catch
				{
					return false;
				}
			}
			finally
			{
				Reader.Close();
			}

            // Reached only when every pass, including AddContrainte, completed without an
            // exception.
            return true;
        }
        #endregion
    }
}
