/*
 * Holds a flat list of named nodes that point to their parents by 16-bit id, with a binary round
 * trip and lookup by name. Nodes come from Add, which hands out ids from 1 upward, or from
 * Deserialize. Init must run next to link each node to its parent object and to build the
 * dictionary that GetNode reads. The file is four magic chars, an Int16 node count, then each
 * node's id, length-prefixed name and parent id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class ModelTree
{
    /// <summary>
    /// Parent id used for roots; because Add starts ids at 1, Init finds no match for it and leaves
    /// Parent null.
    /// </summary>
    public const int NoParent = 0;

    public Dictionary<string, Node> Dictionary;
    public List<Node> Tree;
    public ModelTree()
    {
        this.nodeID = 1;
        this.Tree = new List<Node>();
    }

    public void Serialize(FileStream fs)
    {
        // Disposing the writer also closes the stream passed in.
        using (BinaryWriter bw = new BinaryWriter(fs))
        {
            char[] magic = new char[] { 'M', 'T', 'V', '1' };
            bw.Write(magic);

            // The count is stored as Int16, so it holds at most 32767 nodes.
            bw.Write((Int16)this.Tree.Count);
            foreach (Node node in this.Tree)
            {
                node.Serialize(bw);
            }
        }
    }

    public Int16 Add(Int16 parentID, string name)
    {
        Int16 id = this.nodeID;
        this.nodeID++;

        Node node = new Node() { ID = id, Name = name, ParentID = parentID };
        this.Tree.Add(node);

        return id;
    }



    private Int16 nodeID;

    /**
     * 
     * <returns>是否是新的数据结构</returns>
     */
    public bool Deserialize(byte[] binary)
    {
        // Six bytes is the least that can hold the four magic chars and the count.
        if (binary == null || binary.Length < 6)
        {
            return false;
        }

        using (BinaryReader br = new BinaryReader(new MemoryStream(binary)))
        {
            try
            {
                char[] magic = br.ReadChars(4);
                // Only the first three chars are checked, so any fourth char is accepted.
                if (magic[0] != 'M' || magic[1] != 'T' || magic[2] != 'V')
                {
                    return false;
                }

                Int16 numNode = br.ReadInt16();
                for (int i = 0; i < numNode; i++)
                {
                    Node node = new Node();
                    node.Deserialze(br);
                    // Nodes are appended to whatever Tree already holds, and nodeID is left
                    // unchanged. On an exception, the nodes read so far stay in the list and false
                    // is returned.
                    this.Tree.Add(node);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                return false;
            }
        }

        return true;
    }

    public void Init()
    {
        for (int i = 0; i < this.Tree.Count; i++)
        {
            Node node = this.Tree[i];
            // Runs a linear search for each node; a ParentID with no matching ID leaves Parent
            // null.
            node.Parent = this.Tree.Find(x => x.ID == node.ParentID);
        }

        this.Dictionary = new Dictionary<string, Node>();
        foreach (Node node in this.Tree)
        {
            // When names repeat, the first node keeps the name and later ones are only logged.
            if (this.Dictionary.ContainsKey(node.Name))
            {
                Debug.LogError("duplicated modeltree node: " + node.Name);
            }
            else
            {
                this.Dictionary.Add(node.Name, node);
            }
        }
    }

    /// <summary>
    /// Requires Init first, because Dictionary is null until then; unknown names give null.
    /// </summary>
    public Node GetNode(string name)
    {
        Node node = null;
        this.Dictionary.TryGetValue(name, out node);
        return node;
    }
}


public class Node
{
    public Int16 ID;
    public string Name;
    public Int16 ParentID;
    public Node Parent;

    public void Serialize(BinaryWriter bw)
    {
        bw.Write(this.ID);
        bw.Write(this.Name);
        bw.Write(this.ParentID);
    }

    public void Deserialze(BinaryReader br)
    {
        this.ID = br.ReadInt16();
        this.Name = br.ReadString();
        this.ParentID = br.ReadInt16();
    }
}
