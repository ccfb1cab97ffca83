/*
 * Tests ProjectExplorerViewModel against a StructureData that each test builds itself. The tests
 * cover the tree's folder, project and positions nodes, adding and deleting elements, copying,
 * cutting and pasting with numbered names, finding and stepping through matches, renaming in both
 * directions, icon swapping on selection, and the icons shipped as resources. Each test edits the
 * data through the view model and then checks both the model's lists and the view model's nodes,
 * so the two must stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using SellaVia.Data;
using Xunit;

namespace SellaVia.Data.WPF.Tests
{
    /// <summary>
    /// Drives ProjectExplorerViewModel over a StructureData the way ProjectExplorer does: the
    /// tree's selection is handed to data.SelectedElement, then the command runs on the node.
    /// </summary>
    public class ProjectExplorerViewModelTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts from an empty
        /// root component.
        /// </summary>
        private readonly StructureData data = new StructureData();

        private ProjectExplorerViewModel CreateViewModel()
        {
            return new ProjectExplorerViewModel(data);
        }

        /// <summary>
        /// Setting data.SelectedElement runs Refresh, which makes the node's element current. The
        /// current component becomes that element if it is a component, or else its parent.
        /// Commands that act on the current element or component depend on this.
        /// </summary>
        private TreeViewItemViewModel Select(TreeViewItemViewModel node)
        {
            node.IsSelected = true;
            data.SelectedElement = node.Element;
            return node;
        }

        /// <summary>
        /// The folder's last child is the positions node whether or not the project node is shown,
        /// so this works after ProjectNodeVisibility is switched off.
        /// </summary>
        private static TreeViewItemViewModel PositionsNode(ProjectExplorerViewModel vm)
        {
            return vm.Items[0].Items.Last();
        }

        private static IEnumerable<string> Texts(TreeViewItemViewModel node)
        {
            return node.Items.Select(item => item.Text);
        }

        private static IEnumerable<string> Texts(StructureComponent component)
        {
            return component.List.Select(element => element.Text);
        }

        [Fact]
        public void TreeShowsFolderProjectAndPositionsWithTheRootElementsBelow()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Plate" });
            data.RootComponent.AddPosition(new StructurePosition { Text = "Bolt" });

            var vm = CreateViewModel();

            // The tree has one folder holding the project node, then the positions node. Beam and
            // Bolt appear below the positions node in model order, and Plate appears below Beam.
            TreeViewItemViewModel folder = Assert.Single(vm.Items);
            Assert.Equal("Folder", folder.Text);
            Assert.Equal(new[] { "Project", "Position" }, Texts(folder));
            Assert.Same(data.Project, folder.Items[0].Element);
            TreeViewItemViewModel positions = folder.Items[1];
            Assert.Equal(new[] { "Beam", "Bolt" }, Texts(positions));
            Assert.Equal(new[] { "Plate" }, Texts(positions.Items[0]));
            Assert.False(folder.IsEditable || positions.IsEditable);

            // After the project node is hidden, the folder keeps only the positions node, which
            // still has the same children.
            vm.ProjectNodeVisibility = false;

            Assert.Equal(new[] { "Position" }, Texts(vm.Items[0]));
            Assert.Equal(new[] { "Beam", "Bolt" }, Texts(PositionsNode(vm)));
        }

        [Fact]
        public void NewComponentGoesUnderTheSelectedComponentOrElseAtTheRoot()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            var vm = CreateViewModel();
            TreeViewItemViewModel beamNode = Select(PositionsNode(vm).Items[0]);

            // Beam was selected, so Beam is the current component and the new component goes into
            // Beam's list and below Beam's node.
            vm.NewComponent(beamNode);

            StructureComponent added = Assert.IsType<StructureComponent>(Assert.Single(beam.List));
            Assert.Same(beam, added.Parent);
            Assert.Same(added, Assert.Single(beamNode.Items).Element);

            // A null node puts the component at the root as the second element, and Beam's
            // contents are not changed.
            vm.NewComponent(null);

            Assert.Equal(2, data.RootComponent.List.Count);
            Assert.Same(data.RootComponent.List[1], PositionsNode(vm).Items[1].Element);
            Assert.Single(beam.List);
        }

        [Fact]
        public void NewPositionsAreNumberedAfterTheFirstAndSelected()
        {
            var vm = CreateViewModel();

            vm.NewPosition(null);
            vm.NewPosition(null);

            // The second new position shares its name with the first, so it gets the number 1. The
            // first position had no namesake and was not numbered.
            Assert.Equal(new[] { "Position", "Position (1)" }, Texts(data.RootComponent));
            Assert.Equal(new[] { "Position", "Position (1)" }, Texts(PositionsNode(vm)));
            // Each new node is expected to be selected, and the first node stays selected after
            // the second is added.
            Assert.All(PositionsNode(vm).Items, node => Assert.True(node.IsSelected));
        }

        [Fact]
        public void NewPositionBesideASelectedPositionGoesIntoItsComponent()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Plate" });
            var vm = CreateViewModel();
            TreeViewItemViewModel beamNode = PositionsNode(vm).Items[0];

            // Selecting Plate makes its parent Beam the current component, so the new position is
            // appended to Beam at index 1 rather than at the root.
            vm.NewPosition(Select(beamNode.Items[0]));

            Assert.Equal(2, beam.List.Count);
            Assert.Equal(2, beamNode.Items.Count);
            Assert.Same(beam.List[1], beamNode.Items[1].Element);
        }

        [Fact]
        public void DeleteRemovesTheElementFromModelAndTree()
        {
            data.RootComponent.AddPosition(new StructurePosition { Text = "Plate" });
            data.RootComponent.AddPosition(new StructurePosition { Text = "Bolt" });
            var vm = CreateViewModel();

            // Select must come first, because the element deleted is the current element that
            // data.SelectedElement set.
            vm.Remove(Select(PositionsNode(vm).Items[0]));

            Assert.Equal(new[] { "Bolt" }, Texts(data.RootComponent));
            Assert.Equal(new[] { "Bolt" }, Texts(PositionsNode(vm)));
        }

        [Fact]
        public void PasteOntoAPositionInsertsNumberedCopiesInFrontOfItAndFillsAGapFirst()
        {
            data.RootComponent.AddPosition(new StructurePosition { Text = "X" });
            var vm = CreateViewModel();
            TreeViewItemViewModel x = Select(PositionsNode(vm).Items[0]);
            vm.Copy();

            // Each paste goes in front of the current element X, so the copies keep their
            // numbering order with X last. X shares the component, so even the first copy is
            // numbered.
            vm.Insert(x);
            vm.Insert(x);
            vm.Insert(x);

            var expected = new[] { "X - Copy (1)", "X - Copy (2)", "X - Copy (3)", "X" };
            Assert.Equal(expected, Texts(data.RootComponent));
            Assert.Equal(expected, Texts(PositionsNode(vm)));

            vm.Remove(Select(PositionsNode(vm).Items[1]));
            // Deleting left no current element, and pasting in front of one reads its parent, so X
            // is selected again.
            Select(x);
            // The lowest free number, 2, is reused before 4. The copy still goes directly in front
            // of X.
            vm.Insert(x);

            Assert.Equal(new[] { "X - Copy (1)", "X - Copy (3)", "X - Copy (2)", "X" }, Texts(PositionsNode(vm)));
        }

        [Fact]
        public void PasteWithNothingSelectedAppendsAtTheRoot()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Plate" });
            var vm = CreateViewModel();
            Select(PositionsNode(vm).Items[0].Items[0]);
            vm.Copy();

            // Plate's selection left Beam as the current component, yet a null target puts both
            // copies at the root.
            vm.Insert(null);
            vm.Insert(null);

            // The first copy has no namesake at the root, so it gets no number.
            Assert.Equal(new[] { "Beam", "Plate - Copy", "Plate - Copy (1)" }, Texts(data.RootComponent));
            Assert.Equal(new[] { "Beam", "Plate - Copy", "Plate - Copy (1)" }, Texts(PositionsNode(vm)));
            Assert.Same(data.RootComponent, ((StructureElement)data.RootComponent.List[2]).Parent);
        }

        [Fact]
        public void CutRemovesTheOriginalAndKeepsItForPaste()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Plate" });
            var vm = CreateViewModel();
            TreeViewItemViewModel beamNode = PositionsNode(vm).Items[0];

            // Cut removes Plate from both Beam's list and Beam's node. A clone stays on the
            // clipboard for the paste below.
            vm.Cut(Select(beamNode.Items[0]));

            Assert.Empty(beam.List);
            Assert.Empty(beamNode.Items);

            vm.Insert(null);

            Assert.Equal(new[] { "Beam", "Plate - Copy" }, Texts(PositionsNode(vm)));
        }

        [Fact]
        public void ComponentPastedOntoAPositionIsAnEditableDeepCopy()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Plate" });
            data.RootComponent.AddPosition(new StructurePosition { Text = "Bolt" });
            var vm = CreateViewModel();
            Select(PositionsNode(vm).Items[0]);
            vm.Copy();

            // The copy of Beam goes in front of Bolt at index 1. Beam is already present at the
            // root, so the copy's name gets the number 1.
            vm.Insert(Select(PositionsNode(vm).Items[1]));

            TreeViewItemViewModel copy = PositionsNode(vm).Items[1];
            Assert.Equal("Beam - Copy (1)", copy.Text);
            Assert.True(copy.IsEditable);
            Assert.Equal(new[] { "Plate" }, Texts(copy));
            StructureComponent copied = Assert.IsType<StructureComponent>(copy.Element);
            // Clone copies children recursively, and Add sets each copy's Parent, so the pasted
            // Plate is a new object owned by the copy.
            Assert.NotSame(beam.List[0], copied.List[0]);
            Assert.Same(copied, ((StructureElement)copied.List[0]).Parent);
        }

        [Fact]
        public void FindMatchesBelowPositionsAndStepsThroughTheMatchesWithoutWrapping()
        {
            StructureComponent beam = data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            beam.AddPosition(new StructurePosition { Text = "Steel plate" });
            data.RootComponent.AddPosition(new StructurePosition { Text = "Plate" });
            var vm = CreateViewModel();
            TreeViewItemViewModel beamNode = PositionsNode(vm).Items[0];
            beamNode.IsExpanded = false;
            var changes = new List<string>();
            vm.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            // The upper-case search still finds both "Steel plate" and "Plate", so matching
            // ignores case and accepts the search text anywhere in the name.
            vm.find("PLATE");

            Assert.Equal(2, vm.CountMatches);
            Assert.Equal("Matches: 2", vm.Matches);
            Assert.Contains("Matches", changes);
            // Stepping to a match under the collapsed Beam node expands that node.
            Assert.Same(beamNode.Items[0], vm.NextFindItem());
            Assert.True(beamNode.IsExpanded);
            Assert.Same(PositionsNode(vm).Items[1], vm.NextFindItem());
            // At the last match, NextFindItem returns that match again and FindIndex stays at 1.
            Assert.Same(PositionsNode(vm).Items[1], vm.NextFindItem());
            Assert.Equal(1, vm.FindIndex);
            Assert.Same(beamNode.Items[0], vm.PreviousFindItem());
            // Before the first match, PreviousFindItem returns null and FindIndex stays at 0.
            Assert.Null(vm.PreviousFindItem());
            Assert.Equal(0, vm.FindIndex);

            // An empty search clears the matches and resets FindIndex to -1.
            vm.find("");

            Assert.Equal(0, vm.CountMatches);
            Assert.Equal(-1, vm.FindIndex);
            Assert.Null(vm.NextFindItem());

            // Only nodes below the positions node are searched, so the project node does not
            // match.
            vm.find("Project");

            Assert.Equal(0, vm.CountMatches);

            // A search text containing "(" finds nothing here and throws no exception.
            vm.find("Plate (");

            Assert.Equal(0, vm.CountMatches);
        }

        [Fact]
        public void RenameGoesBothWaysBetweenNodeAndElement()
        {
            StructurePosition plate = data.RootComponent.AddPosition(new StructurePosition { Text = "Plate" });
            var vm = CreateViewModel();
            TreeViewItemViewModel node = PositionsNode(vm).Items[0];

            // Setting the node's text writes through to the element.
            node.Text = "Bolt";

            Assert.Equal("Bolt", plate.Text);

            // The element's Text setter raises TextEvent.TextChanged only on a real change, and
            // the node updates its text from that event.
            plate.Text = "Nut";

            Assert.Equal("Nut", node.Text);
        }

        [Fact]
        public void SelectingANodeSwapsItsIcon()
        {
            data.RootComponent.AddComponent(new StructureComponent { Text = "Beam" });
            var vm = CreateViewModel();
            TreeViewItemViewModel node = PositionsNode(vm).Items[0];

            // Selecting a node switches its icon path to the _Select variant, and clearing the
            // selection switches it back.
            node.IsSelected = true;

            Assert.EndsWith("/Component_Select.ico", node.ImageSource);

            node.IsSelected = false;

            Assert.EndsWith("/Component.ico", node.ImageSource);
        }

        [Fact]
        public void EveryIconTheToolBarMenuAndTreeShowIsShipped()
        {
            var shipped = new HashSet<string>();
            var assembly = typeof(ImageSourceProvider).Assembly;
            // WPF packs an assembly's resources into the "<assembly>.g.resources" stream with
            // lowercase keys. This is why the icon paths are lowercased before they are compared.
            using (var reader = new System.Resources.ResourceReader(assembly.GetManifestResourceStream("SellaVia.Data.WPF.g.resources")))
            {
                var entry = reader.GetEnumerator();
                while (entry.MoveNext()) shipped.Add((string)entry.Key);
            }
            var provider = ImageSourceProvider.GetInstance();

            // The toolbar and the context menu show the first seven toolbar icons.
            foreach (string source in provider.ToolBarImageSources.Take(7).Concat(provider.TreeViewImageSources))
            {
                // Each icon path must contain "Images/", because the part from there on is the
                // resource key. Without it, IndexOf returns -1 and Substring throws.
                Assert.Contains(source.Substring(source.IndexOf("Images/")).ToLowerInvariant(), shipped);
            }
        }
    }
}
