/*
 * - Individual nodes are represented by dictionaries
 * - Node lists are represented by arrays
 */
 
using UnityEngine;
using System;
using System.Collections;
 
public class XMLNode : Hashtable
{
	public XMLNodeList GetNodeList(String path)
	{
		// The cast throws if the path ends on another type, whereas GetValue returns null.
		return (XMLNodeList) GetObject(path);
	}

	public XMLNode GetNode(String path)
	{
		return (XMLNode) GetObject(path);
	}

	public string GetValue(String path)
	{
		return (GetObject(path) as string);
	}

	/// <summary>
	/// Path parts are separated by '&gt;'. After a part that names a list, the next part must be an
	/// integer index. For example, "a&gt;0&gt;b" takes list "a", node 0, then its "b". int.Parse
	/// throws on a non-numeric part.
	/// </summary>
	private object GetObject(String path)
	{
		string[] partv = path.Split(">"[0]); // split the path by ">"
		XMLNode current_node = this; // assume we can travel the node-list in order
		XMLNodeList node_list = null; // as well as the list
		bool in_node_list = false; // i've gone off node-diving ;)

		for(int i = 0; i < partv.Length; i++) // for each part of the path
		{
			if(in_node_list) // if we're diving through a node list defined by a previous iteration
			{
				current_node = (XMLNode) node_list[int.Parse(partv[i])]; // grab the node at this position
				in_node_list = false; // i've gone off node-diving ;)
			}
			else // we're just navigating a dictionary
			{
				// grab the current part
				object obj = current_node[partv[i]];

				// Lists must be stored as XMLNodeList, because a plain ArrayList fails the cast
				// below.
				if(obj is ArrayList) // if its the object is a node list
				{
					node_list = (XMLNodeList) obj; // note the list
					in_node_list = true; // node-dive in the next iteration
				}
				else // else if the object is some other object
				{
					// if we're not at the end of the path, issue a warning that the search has been truncated
					if(i != partv.Length - 1)
					{
						string truncated_path = string.Empty;
						for(int j = 0; j <= i; j++)
						{
							truncated_path = truncated_path + ">" + partv[j];
						}

						// The warning is logged only when a Manager exists and is not in Release.
						if(Manager.Instance != null && ! Manager.Instance.Release)
						{
							Debug.Log("xml path search truncated. Wanted: " + path + " got: " + truncated_path);
						}
					}

					// A missing key yields null, and a value reached early is returned with the
					// rest of the path ignored.
					return obj; // and return what found (do this even if there's more path)
				}
			}
		}

		// the above loop finished without an early return

		// if returning a node-list ...
		if(in_node_list)
		{
			return (node_list);
		}

		// ... else we're not returning a node list, so return just the node
		return (current_node);
	}
}
 
public class XMLNodeList : ArrayList
{
    
}
