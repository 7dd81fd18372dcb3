/*
 * Declares tree-node contracts: a legacy non-generic node, a minimal node exposing only typed
 * children (the shape TreeAction<T> walks), and a node typed by key, parent and child.
 */
using System;
using System.Collections.Generic;

namespace BRINOVIO.Common.Collections.Tree
{
    [Obsolete("Use ITree<T>")]
    public interface ITree
    {
        long Id { get; set; }
        string Name { get; set; }
        string NodeType { get; set; }
        ICollection<ITree> Children { get; set; }
    }

    public interface ITree<T>
    {
        ICollection<T> Children { get; set; }
    }

    /// <summary>
    /// The constraints tie the parent and child types back to this same three-parameter interface.
    /// </summary>
    public interface ITree<TKey, TParent, TChild>
        where TParent : ITree<TKey, TParent, TChild>
        where TChild: ITree<TKey, TParent, TChild>
    {
        TKey Id { get; set; }
        string Name { get; set; }
        string NodeType { get; set; }
        TParent Parent { get; set;  }
        ICollection<TChild> Children { get; set; }
    }
}
