/*
 * Tests two small parts of the library: building an alert from a problem or from a message and
 * level, and walking trees depth first. The tree test walks a four-node tree through the generic
 * node interfaces and a two-node tree through the obsolete non-generic ITree. It then checks the
 * visit order, the level numbers, flattening, and descendant listing, which is also run on node
 * DTOs that are linked by parent ids.
 */
using BRINOVIO.Common.Alerts;
using BRINOVIO.Common.Collections;
using BRINOVIO.Common.Collections.Extensions;
using BRINOVIO.Common.Collections.Tree;
using BRINOVIO.Common.EF;
using BRINOVIO.Common.ErrorsHandler.Problems;
using BRINOVIO.Common.Interfaces;

namespace BRINOVIO.Common.Tests;

public class AlertAndTreeTests
{
    [Fact]
    public void Alert_comes_from_a_problem_or_a_message_and_level()
    {
        var fromProblem = new AlertMessage(new WarningProblem("Мало данных"));
        var fromMessage = new AlertMessage("Готово", level: AlertMessage.ErrorLevel.Success);

        // An alert made from a warning problem takes the level name and a fixed title from it and
        // can be closed, while an alert made from a message keeps an empty title.
        Assert.Equal(("Warning", "Предупреждение", "Мало данных", true), (fromProblem.Level, fromProblem.Title, fromProblem.Message, fromProblem.CanClose));
        Assert.Equal(("Success", "", "Готово"), (fromMessage.Level, fromMessage.Title, fromMessage.Message));
    }

    private class Node : ITree<Node>, IFlatable<Node>
    {
        public string Name { get; set; }
        public ICollection<Node> Children { get; set; } = new List<Node>();
    }

#pragma warning disable CS0618
    private class OldNode : ITree
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string NodeType { get; set; }
        public ICollection<ITree> Children { get; set; }
    }

    /// <summary>
    /// A with children B (which has child D) and C.
    /// </summary>
    private static Node Tree() => new()
    {
        Name = "A",
        Children = { new Node { Name = "B", Children = { new Node { Name = "D" } } }, new Node { Name = "C" } }
    };

    [Fact]
    public void Trees_are_walked_depth_first_with_levels()
    {
        var root = Tree();
        var visited = new List<string>();
        var oldRoot = new OldNode { Name = "A", Children = new List<ITree> { new OldNode { Name = "B" } } };
        var oldVisited = new List<string>();
        var dto = new TreeNodeDto<Node>(1) { NodeItems = { new TreeNodeDto<Node>(2, parentId: 1), new TreeNodeDto<Node>(3, parentId: 1) } };

        new[] { root }.TreeAction((node, level) => visited.Add(node.Name + level));
        new ITree[] { oldRoot }.TreeAction((node, level) => oldVisited.Add(node.Name + level));
        var names = new List<string>();
        root.ToFlatten().ForEach(node => names.Add(node.Name));

        // Levels count from 1 at the roots. The order A1, B2, D3, C2 shows that B's whole subtree
        // is visited before its sibling C.
        Assert.Equal(new[] { "A1", "B2", "D3", "C2" }, visited);
        Assert.Equal(new[] { "A1", "B2" }, oldVisited);
        Assert.Equal(new[] { "A", "B", "D", "C" }, names);
        // Both overloads must yield the same node order as ToFlatten, either as nodes mapped to
        // names or with the name selector applied.
        Assert.Equal(names, root.GetNodeAndDescendants(node => node.Children).Select(node => node.Name));
        Assert.Equal(names, root.GetNodeAndDescendants(node => node.Children, node => node.Name));
        // The DTO walk follows NodeItems and yields the root's id 1 before its children 2 and 3.
        Assert.Equal(new long[] { 1, 2, 3 }, dto.GetNodeAndDescendants(node => node.NodeItems, node => node.Id));
    }
#pragma warning restore CS0618
}
