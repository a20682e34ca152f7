using UnityEngine;
using System;
using System.Collections;
 
public class JSON : MonoBehaviour
{
 
  /// <summary>
  /// Builds nested Hashtables and ArrayLists, keeping every value as its raw string, numbers
  /// included. The input must start and end with the outer braces, which are skipped. For example,
  /// {"a":{"b":"c"}} gives a root whose "a" entry is a table with "b" = "c".
  /// </summary>
  public static Hashtable ParseJSON(string json)
  {
       Hashtable current_table = new Hashtable();
       // Stack of parent tables and arrays, pushed on each opener and popped on each closer, so
       // its depth matches the nesting.
       ArrayList tables = new ArrayList();
       ArrayList current_array = new ArrayList();
       char qot = "\""[0];
       bool in_quote = false;
       bool has_quote = false;
       string last_token = string.Empty;
       string current_key = string.Empty;
       bool arrayEntry = false;
            
       // don't do any strip out operations because then it messes up your strings
       for( int i = 1; i < json.Length - 1; i++ ) // note the 1 and length - 1 is to ignore the outer most '{' and '}'
       {
       char c = json[i];
            
       if( c == qot ) // if this is a quote
       {
            if( in_quote )
            {
                in_quote = false;
                has_quote = true;
            }
            else
            {
                in_quote = true;
                // Any unquoted text gathered before an opening quote is dropped here.
                last_token = string.Empty; // start a new token for the quoted text
            }
       }
       else if( in_quote )
       {
           // Escape sequences are not interpreted, so a quote character always toggles in_quote.
           last_token += c;
       }
       else if( c == "{"[0] ) // basically, whenever we find a {, or "key" : {
       {
            
           // Inside an array, a new table becomes the next element, and the array is pushed so the
           // matching closer returns to it.
           if ( arrayEntry)
           {
               current_table = new Hashtable();
               current_array.Add(current_table);
               tables.Add(current_array);
               arrayEntry = false;
           }
           else
           {
               // The parent is pushed before descending so the matching '}' can restore it.
               current_table[current_key] = new Hashtable(); // made a new hash table at the new key position. Used in both Hash tables, and Array (and sub arrays)
               tables.Add(current_table); // saved away the current one to the parent one can be restore later.
               current_table = (Hashtable)current_table[current_key]; // make the new found table the current one.
               current_key = string.Empty;
           }            
       }
       else if( c == "["[0] ) // basically, when we find a [
       {
           // A nested array is appended to the enclosing array, and that parent array is pushed.
           if ( arrayEntry)
           {
               current_array.Add(new ArrayList());
               tables.Add(current_array); //save away the parent
               current_array = (ArrayList)current_array[current_array.Count-1];
           }
           else
           {
               current_array = new ArrayList();
               tables.Add(current_table);
               current_table[current_key] = current_array;
               current_key = string.Empty;
           }
           arrayEntry = true;
       }
       else if( c == "]"[0]  || c == "}"[0] ) // closing out an array or hash table -> }, or ] or ] }
       {
           
           // The pending value is stored before popping, so it lands in the container being
           // closed.
           if( has_quote || last_token.Length > 0 )
           {
               if( arrayEntry ) // if the array contains a value
                   current_array.Add( last_token ); // add it to the current array then! Notice we are now back in Array work
                else
                {
                   current_table[current_key] = last_token;
                   current_key = string.Empty;
                }
           
               has_quote = false;
               last_token = string.Empty;
           }
            
           // A closer with no matching opener leaves the stack empty, and this index throws.
           object temp = tables[tables.Count - 1]; // go back to the parent table or array
           tables.RemoveAt(tables.Count - 1); // remove the last one added because we are done now with this table
            
           // The popped type decides whether later values go into a table or an array.
           if( temp is Hashtable ) // finish restore the current table/array to the top of the tables/array stack
           {
               current_table = (Hashtable)temp;
               arrayEntry = false;
           }
           else
           {
               current_array = (ArrayList)temp;
               arrayEntry = true;
           }
            
       }
       else if( c == ":"[0] ) // inside a table. This follows a key. at the location it would say "key" :
       {
           // The key is whatever token came before the ':', quoted or not.
           current_key = last_token; // the key is the current token, which might be multi-character
           has_quote = false;
           last_token = string.Empty;
       }
       else if( c == ","[0] ) // we hit a comma, which means there is a value we should take care of inside a table
       {
           if( has_quote || last_token.Length > 0 )
           {
               if( arrayEntry ) // if the array contains a value
                   current_array.Add( last_token ); // add it to the current array then!
                else
                {
                   current_table[current_key] = last_token;
                   current_key = string.Empty;
                }
           
               has_quote = false;
               last_token = string.Empty;
           }            
       }
       else // any other character is part of an unquoted token
       {
           last_token += c;
       }
       }
        
       // Flushes the value left pending at the skipped final '}'.
       if( has_quote || last_token.Length > 0 )
       {
       if( arrayEntry ) // if the array contains a value
           current_array.Add( last_token ); // add it to the current array then!
       else
       {
           current_table[current_key] = last_token;
           current_key = string.Empty;
       }
       
       has_quote = false;
       }
        
       // For balanced input every push has been popped, so this is the root table.
       return current_table;
   
  }
  
}
