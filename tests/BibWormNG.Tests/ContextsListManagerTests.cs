/*
 * These tests check the window of two contexts that ContextsListManager keeps over a
 * ContextCollection. Initialize returns the first two contexts, Up and Down move the window one
 * step and stop at either end, and Current returns the window without moving it. The window holds
 * null in its second slot when there is only one context.
 */
using System;
using BibWormNG.APILibrary;
using BibWormNG.DefaultUI;
using Xunit;

namespace BibWormNG.Tests
{
    public class ContextsListManagerTests
    {
        private static ContextsListManager Manager(params string[] names)
        {
            ContextCollection contexts = new ContextCollection();
            foreach (string name in names)
                contexts.Add(new Context(name));
            return new ContextsListManager(contexts);
        }

        private static string Names(ContextCollection shown)
        {
            // shown[0] is assumed to be present; only the second slot may be null.
            string names = shown[0].Name + "|";
            if (shown[1] != null)
                names += shown[1].Name;
            return names;
        }

        [Fact]
        public void TheWindowOfTwoStopsAtTheTopAndTheEnd()
        {
            ContextsListManager manager = Manager("a", "b", "c");

            // Up at the top and Down at the end leave the window where it is: a|b, then b|c, then
            // b|c again.
            Assert.Equal("a|b", Names(manager.Initialize()));
            Assert.Equal("a|b", Names(manager.Up()));
            Assert.Equal("b|c", Names(manager.Down()));
            Assert.Equal("b|c", Names(manager.Down()));
            Assert.Equal("b|c", Names(manager.Current));
            Assert.Equal("a|b", Names(manager.Up()));
        }

        [Fact]
        public void ASingleContextIsShownWithABlankBesideIt()
        {
            ContextsListManager manager = Manager("a");

            Assert.Equal("a|", Names(manager.Current));
            Assert.Null(manager.Current[1]);
            Assert.Equal("a|", Names(manager.Down()));
            // IndexOf skips the null slot, so a missing name gives -1 instead of failing.
            Assert.Equal(-1, manager.Current.IndexOf("b"));
        }

        [Fact]
        public void SelectingAnIndexPastTheEndThrows()
        {
            ContextsListManager manager = Manager("a", "b");
            manager.SelectedIndex = 1;

            Assert.Equal("b", manager.SelectedContext.Name);
            // The valid indexes run from 0 to Count - 1, so 2 on two contexts throws.
            Assert.Throws<ArgumentOutOfRangeException>(delegate { manager.SelectedIndex = 2; });
        }
    }
}
