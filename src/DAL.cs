/*
 * Runs MySQL stored procedures against the TalraFen connection string from the application config.
 * Both public methods take an opened command from CreateCommand and dispose it together with its
 * connection, so each call uses its own connection.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace TalraFen
{
    public class DAL
    {
        /// <summary>
        /// Every Hashtable key must be a string parameter name, or the cast throws
        /// InvalidCastException. The connection opens only after all parameters are added.
        /// </summary>
        private MySqlCommand CreateCommand(string procedureName, Hashtable parameters)
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["TalraFen"].ConnectionString);
            MySqlCommand command = new MySqlCommand(procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            foreach (DictionaryEntry parameter in parameters)
            {
                command.Parameters.AddWithValue((string)parameter.Key, parameter.Value);
            }
            connection.Open();
            return command;
        }

        public int execute_sprc_with_return(string procedureName, Hashtable parameters)
        {
            using (MySqlCommand command = CreateCommand(procedureName, parameters))
            using (command.Connection)
            {
                // ExecuteScalar gives null when no row comes back, and Convert turns that into 0.
                // A DBNull value throws InvalidCastException instead.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public void execute_sprc(string procedureName, Hashtable parameters)
        {
            using (MySqlCommand command = CreateCommand(procedureName, parameters))
            using (command.Connection)
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
