/*
 * A tree node that holds a payload of type T, which starts as a new instance, plus an ID, a name,
 * a node kind, a child list and links to its parent.
 */
using System.Collections.Generic;

namespace BRINOVIO.Common.Collections
{
    public class TreeNodeDto<T> where T:new()
    {
        public T Data { get; set; } = new T();
        public virtual IList<TreeNodeDto<T>> NodeItems { get; set; } = new List<TreeNodeDto<T>>();
        public TreeNodeDto() { }

        public TreeNodeDto(long id, string name = null, string nodeType = null, long? parentId = null)
        {
            Id = id;
            Name = name;
            NodeType = nodeType;
            ParentId = parentId;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public string NodeType { get; set; }
        public long? ParentId { get; set; }
        public TreeNodeDto<T> Parent { get; set; }
    }
}
