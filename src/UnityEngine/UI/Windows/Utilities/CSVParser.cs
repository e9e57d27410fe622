using System.Collections.Generic;
using Assets.Tools.Utils;
using UnityEngine;

namespace UnityEngine.UI.Windows.Utilities {

	public static class CSVParser {

		/// <summary>
		/// Splits text into records and fields. Example: "a,\"b,c\"\n" gives one row ["a", "b,c"].
		/// </summary>
		public static List<string[]> ReadCSV( string text ) {
			int iStart = 0;                                     //Initialize index
			List<string[]> parsedList = new List<string[]>();  //Initialize list

            // Normalizing CRLF first makes each Windows line break end a record once instead of
            // producing an extra empty row.
            text = text.Replace( "\r\n", "\n" );

			//Iterate through all lines
			while( iStart < text.Length ) {
				string[] parsedLine = ParseCSVline( text, ref iStart ); //Read & parse next line
				if( parsedLine == null ) break;

				parsedList.Add( parsedLine ); //Add line to parsed list
			}

			return parsedList;
		}

		//Reads and parses a CSVline.  iStart should be start of a line, and will be updated to be start of the next line.
		private static string[] ParseCSVline( string line, ref int iStart ) {
			// The list is pooled, so it must be copied into an array before it goes back to the
			// pool.
			List<string> outputList = ClassPool.Spawn<List<string>>();

            int iLength  = line.Length;
			int iWordStart = iStart;         //Updated to the start of the word just after each ','
			bool bQuotedField = false; //Set true when reading quoted field

            // Read until end of line is reached
			while( iStart < iLength ) {
				char cChar = line[iStart];

                if (bQuotedField) {
                    if (cChar == '"') {
                        // A quote not followed by another quote closes the field.
                        if (iStart+1 >= iLength || line[iStart+1] != '"') {
                            bQuotedField = false;
                        }
                        else if (iStart+2 < iLength && line[iStart+2] == '"') { //A quote next to a seperator quote .. special case for weird spreadsheets
                            bQuotedField = false;
                            iStart+=2;
                        }
                        else { //An escaped quote
                            // A doubled quote is an escaped quote. Skipping the second one keeps
                            // it from closing the field.
                            iStart++;
                        }
                    }
                }
                    
                else if (cChar == ',') { //A field seperator
                    AddCSVtoken(ref outputList, ref line, iStart, ref iWordStart);
                }

                else if (cChar == '\n' || cChar == '\r') { // A newline seperator
                    break;
                }

                else if (cChar == '"') { // Start of a quoted field
                    bQuotedField = true;
                }

				iStart++;
			}

			// Flushes the last field, so an empty line still yields one empty field.
			AddCSVtoken(ref outputList, ref line, iStart, ref iWordStart);

			//Skip the linebreak
			if (iStart < iLength )
                iStart++;

			string[] outputArray = outputList.ToArray();
            
            outputList.Despawn();

            return outputArray;
		}

		//Add a field of the line to the collection (excluding ' and trimming whitespace)
		private static void AddCSVtoken( ref List<string> list, ref string line, int iEnd, ref int iWordStart ) {
			string token = line.Substring( iWordStart, iEnd-iWordStart );
			// The next field starts just after the separator.
			iWordStart = iEnd+1;

			// Trimming here lets quotes that sat behind spaces be stripped below.
			token = token.Trim();							//Strip excess whitespace and '

			if (token.Length > 1 && token [0] == '"' && token [token.Length - 1] == '"') {	//Strip surrounding quotes from quoted fields
				token = token.Substring(1, token.Length - 2);
			}

			token = token.Replace("\"\"", "\"");

			if (token.Contains(","))											//Strip surrounding spaces and ' from fields with commas
				token = token.Trim().Trim(new char[] {' ', '"'});

            list.Add(token);													//Add field to list
		}
	}
}
