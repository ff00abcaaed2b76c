/*
 * Builds editor tabs on demand and keeps each one, so edits survive moving between tabs. InitTab
 * constructs the tab object for a TabIds key from the fuelbed list, stores it in _tabs, and binds
 * its Rows() to the matching grid on the editor. For every tab except Description and
 * SearchVariables it also adds unit labels to that grid's columns. The constructor builds only the
 * Description tab. InitBuiltTabs rebuilds the stored tabs, SaveChanges has each stored tab write
 * its valid changes into the fuelbeds, and GetTab returns a stored tab, so a tab must be built
 * before GetTab is called for it.
 */
using System;
using System.Collections.Generic;

namespace FFT.Editor
{
    /// <summary>
    /// Holds a collection of views (Tab) objects. First time that a tab is selected it is created and added. Subsequent selects just retrieve the old object.
    /// Allows for green behavior for editor: save all tab contents. 
    /// </summary>
    public class TabObjectManager
    {
        private Dictionary<TabIds, IFuelbedTab> _tabs; // allows for green behavior for editor: if fields are drawn and not saved, the work is saved when moving off.
       
        private SciNameData _sciNameData;

        /// <summary>
        /// The editor window that owns the grids. Every case in InitTab sets the ItemsSource of one
        /// of its grids.
        /// </summary>
        private FBEditor _editor;
        /// <summary>
        /// Fixed at construction and passed to every tab except Description and SearchVariables.
        /// </summary>
        private bool _isMetric;

        public TabObjectManager(SciNameData sciNameData, FBEditor editor, List<Fuelbed> fbs, bool isMetric)
        {
            _sciNameData = sciNameData;
            _editor = editor;
            _isMetric = isMetric;

            _tabs = new Dictionary<TabIds, IFuelbedTab>();
            // make the main version
            InitTab(TabIds.Description, fbs);
        }

        /// <summary>
        /// Without forceUpdate, a tab that already exists is kept as it is. A forced call for a tab
        /// not yet built simply builds it.
        /// </summary>
        public void InitTab(TabIds key, List<Fuelbed> fbs, bool forceUpdate = false)
        {
            // When a rebuild is forced, the old tab is dropped and the method calls itself without
            // forceUpdate, so the switch below builds a fresh tab from fbs and rebinds its grid.
            if ( forceUpdate && _tabs.ContainsKey(key))
            {
                // The old entry must go first, because Dictionary.Add in the recursive call would
                // throw for a key that is already present.
                _tabs.Remove(key);
                InitTab(key, fbs);
                return;
            }
            // Reached for a key not yet stored, or for a forced call whose key was absent.
            if (_tabs.ContainsKey(key) == false || forceUpdate)
            {
                // Each case follows the same order: construct the tab from fbs, store it under its
                // key, set the grid's ItemsSource to its Rows(), then add unit labels. A key with
                // no case stores nothing, so a later GetTab for it throws.
                switch (key)
                {
                    // Description takes only the fuelbeds and gets no unit labels.
                    case TabIds.Description:
                        Description desc = new Description(fbs);
                        _tabs.Add(TabIds.Description, desc);
                        // change the DataContext -- this automatically updates the fields in the view
                        _editor.gridDescription.ItemsSource = desc.Rows();
                        break;
                    // SearchVariables, like Description, takes only the fuelbeds and gets no unit
                    // labels on its grid.
                    case TabIds.SearchVariables:
                        SearchVariables sv = new SearchVariables(fbs);
                        _tabs.Add(TabIds.SearchVariables, sv);

                        _editor.gridSearch.ItemsSource = sv.Rows();
                        break;
                    case TabIds.Overstory:
                        // Species tabs get both lookups from the shared SciNameData, so they all
                        // map names and TSNs the same way.
                        Overstory ovs = new Overstory(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.Overstory, ovs);

                        // ItemsSource is replaced rather than added to, so a rebuilt tab's rows
                        // take the place of the grid's previous rows.
                        _editor.gridOverstory.ItemsSource = ovs.Rows();

                        // Unit labels are taken from the tab object just built, so the grid's
                        // headings follow that tab's units.
                        Conversions.AddUnitsToColumn(_editor.gridOverstory, ovs);
                        break;
                    case TabIds.Midstory:
                        Midstory mids = new Midstory(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.Midstory, mids);

                        _editor.gridMidstory.ItemsSource = mids.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridMidstory, mids);
                        break;
                    case TabIds.Understory:
                        Understory understory = new Understory(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.Understory, understory);

                        _editor.gridUnderstory.ItemsSource = understory.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridUnderstory, understory);
                        break;
                    case TabIds.Snag:
                        Snag snag = new Snag(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.Snag, snag);

                        _editor.gridSnag.ItemsSource = snag.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridSnag, snag);

                        break;
                    // The three snag classes share the SnagClass type. The SnagType argument
                    // selects which class an instance handles, and each instance has its own key
                    // and grid.
                    case TabIds.SnagClass1:
                        SnagClass sc1 = new SnagClass(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, SnagType.SnagClass1, _isMetric);
                        _tabs.Add(TabIds.SnagClass1, sc1);

                        _editor.gridSnagClass1.ItemsSource = sc1.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridSnagClass1, sc1);
                        break;
                    case TabIds.SnagClass2:
                        SnagClass sc2 = new SnagClass(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, SnagType.SnagClass2, _isMetric);
                        _tabs.Add(TabIds.SnagClass2, sc2);

                        _editor.gridSnagClass2.ItemsSource = sc2.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridSnagClass2, sc2);
                        break;
                    case TabIds.SnagClass3:
                        SnagClass sc3 = new SnagClass(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, SnagType.SnagClass3, _isMetric);
                        _tabs.Add(TabIds.SnagClass3, sc3);

                        _editor.gridSnagClass3.ItemsSource = sc3.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridSnagClass3, sc3);
                        break;
                    case TabIds.LadderFuels:

                        // LadderFuels receives only the scientific-name-to-TSN map, not the
                        // reverse one.
                        LadderFuels lf = new LadderFuels(_sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.LadderFuels, lf);

                        _editor.gridLadderFuels.ItemsSource = lf.Rows();

                        Conversions.AddUnitsToColumn(_editor.gridLadderFuels, lf);

                        break;
                    case TabIds.ShrubPrimary:

                        ShrubPrimary sp = new ShrubPrimary(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.ShrubPrimary, sp);

                         _editor.gridShrubPrimary.ItemsSource = sp.Rows();
                         Conversions.AddUnitsToColumn(_editor.gridShrubPrimary, sp);
                        break;
                    case TabIds.ShrubSecondary:
                        ShrubSecondary ss = new ShrubSecondary(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.ShrubSecondary, ss);

                        _editor.gridShrubSecondary.ItemsSource = ss.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridShrubSecondary, ss);
                        break;
                    case TabIds.HerbPrimary:

                        HerbPrimary hp = new HerbPrimary(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.HerbPrimary, hp);

                        _editor.gridHerbPrimary.ItemsSource = hp.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridHerbPrimary, hp);
                        break;
                    case TabIds.HerbSecondary:
                        HerbSecondary hs = new HerbSecondary(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.HerbSecondary, hs);

                        _editor.gridHerbSecondary.ItemsSource = hs.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridHerbSecondary, hs);
                        break;
                    case TabIds.WoodSound:
                        WoodSound ws = new WoodSound(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.WoodSound, ws);

                        _editor.gridWoodSound.ItemsSource = ws.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridWoodSound, ws);
                        break;
                    case TabIds.WoodRotten:
                        WoodRotten wr = new WoodRotten(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.WoodRotten, wr);

                        _editor.gridWoodRotten.ItemsSource = wr.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridWoodRotten, wr);
                        break;
                    // The three stump tabs share StumpClass and are told apart by StumpType. Each
                    // has its own key and grid.
                    case TabIds.StumpSound:
                        StumpClass stumpSound = new StumpClass(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, StumpType.Sound, _isMetric);
                        _tabs.Add(TabIds.StumpSound, stumpSound);

                        _editor.gridStumpSound.ItemsSource = stumpSound.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridStumpSound, stumpSound);
                        break;
                    case TabIds.StumpRotten:
                        StumpClass stumpRotten = new StumpClass(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, StumpType.Rotten, _isMetric);
                        _tabs.Add(TabIds.StumpRotten, stumpRotten);

                        _editor.gridStumpRotten.ItemsSource = stumpRotten.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridStumpRotten, stumpRotten);
                        break;
                    case TabIds.StumpLighteredPitchy:
                        StumpClass stumpLighteredPitchy = new StumpClass(_sciNameData.TSNToSciName, _sciNameData.SciNameToTSN, fbs, StumpType.LighteredPitchy, _isMetric);
                        _tabs.Add(TabIds.StumpLighteredPitchy, stumpLighteredPitchy);

                        _editor.gridStumpLighteredPitchy.ItemsSource = stumpLighteredPitchy.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridStumpLighteredPitchy, stumpLighteredPitchy);
                        break;
                    case TabIds.Piles:
                        // Piles, like LadderFuels, takes only the scientific-name-to-TSN map.
                        Piles piles = new Piles(_sciNameData.SciNameToTSN, fbs, _isMetric);
                        _tabs.Add(TabIds.Piles, piles );

                        _editor.gridPiles.ItemsSource = piles.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridPiles, piles);
                        break;
                    // From here to the end of the switch, the tabs take no species lookup, only
                    // the fuelbeds and the unit flag.
                    case TabIds.Litter:
                        Litter litter = new Litter(fbs, _isMetric);
                        _tabs.Add(TabIds.Litter, litter);

                        _editor.gridLitter.ItemsSource = litter.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridLitter, litter);
                        break;
                    case TabIds.Lichen:
                        Lichen lichen = new Lichen(fbs, _isMetric);
                        _tabs.Add(TabIds.Lichen, lichen);

                        _editor.gridLichen.ItemsSource = lichen.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridLichen, lichen);
                        break;
                    case TabIds.Moss:
                        Moss moss = new Moss(fbs, _isMetric);
                        _tabs.Add(TabIds.Moss, moss);

                        _editor.gridMoss.ItemsSource = moss.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridMoss, moss);
                        break;
                    case TabIds.UpperDuff:
                        UpperDuff upper = new UpperDuff(fbs, _isMetric);
                        _tabs.Add(TabIds.UpperDuff, upper);

                        _editor.gridUpperDuff.ItemsSource = upper.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridUpperDuff, upper);
                        break;

                    case TabIds.LowerDuff:
                        LowerDuff lower = new LowerDuff(fbs, _isMetric);
                        _tabs.Add(TabIds.LowerDuff, lower);

                        _editor.gridLowerDuff.ItemsSource = lower.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridLowerDuff, lower);
                        break;
                    case TabIds.BasalAccumulation:
                        BasalAccumulation basal = new BasalAccumulation(fbs, _isMetric);
                        _tabs.Add(TabIds.BasalAccumulation, basal);

                        // The grid field is gridBasalAccumulations, plural, while the key is
                        // BasalAccumulation.
                        _editor.gridBasalAccumulations.ItemsSource = basal.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridBasalAccumulations, basal);
                        break;
                    case TabIds.SquirrelMiddens:
                        SquirrelMiddens middens = new SquirrelMiddens(fbs, _isMetric);
                        _tabs.Add(TabIds.SquirrelMiddens, middens);

                        _editor.gridSquirrelMiddens.ItemsSource = middens.Rows();
                        Conversions.AddUnitsToColumn(_editor.gridSquirrelMiddens, middens);
                        break;
                }
            }

        }

        /// <summary>
        /// Rebuilds every tab built so far from fbs, so their rows carry the fuelbeds' current file
        /// names, as after SaveChanged has saved fuelbeds under new names.
        /// </summary>
        public void InitBuiltTabs(List<Fuelbed> fbs)
        {
            // The keys are copied into a new list first, because InitTab removes and re-adds
            // entries. Changing a Dictionary while enumerating it directly throws
            // InvalidOperationException.
            foreach (TabIds key in new List<TabIds>(_tabs.Keys))
            {
                // Each call takes the forced branch of InitTab, so the tab is rebuilt and its grid
                // rebound from the given list. Tabs never built stay unbuilt.
                InitTab(key, fbs, true);
            }
        }
        
        /// <summary>
        /// Only tabs that have been built are in _tabs. Tabs never opened have no rows to save.
        /// </summary>
        public void SaveChanges()
        {
            foreach(var obj in _tabs)
            {
                // Each tab is saved inside its own try block. An exception from one tab is
                // reported through FFTHandleException and the remaining tabs are still saved.
                try
                {
                    obj.Value.SaveValidChanges();
                }
                catch (Exception exp)
                {
                    WindowUtils.FFTHandleException("FBEditor save changes exception", exp);
                }
            }
        }

        /// <summary>
        /// Indexing the dictionary throws KeyNotFoundException when the tab has not been built, so
        /// InitTab must have been called for this key first.
        /// </summary>
        public IFuelbedTab GetTab(TabIds key)
        {
            return _tabs[key];
        }
    }
}
