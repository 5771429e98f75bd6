/*
 * Lets the user choose which NMEA sentence types are read for depth and which for position during
 * an import, and stores that choice in AppState. The constructor builds one SentenceSelection
 * entry for each default sentence, marked as selected when the saved setting lists it. The
 * DepthSentences and PositionSentences getters read the selected entries back out. ApplyChanges
 * saves the two lists only when neither is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using NMEA;

using LorroZo;



public sealed class NmeaImportViewModel : ViewModelBase
{

    ObservableCollection<SentenceSelection> depthCollection;
    ObservableCollection<SentenceSelection> positionCollection;

    public NmeaImportViewModel()
    {
        List<SentenceIdentifiers> positionDefaultList = new List<SentenceIdentifiers>
        {
	        SentenceIdentifiers.MapsourceWaypointProprietary, SentenceIdentifiers.GPXLocationWaypoint, SentenceIdentifiers.GPXTrackPoint
        };

        List<SentenceIdentifiers> depthDefaultList = new List<SentenceIdentifiers>
        {
            SentenceIdentifiers.DepthBelowTransducer,
            SentenceIdentifiers.Log
        };

        // When AppState holds nothing, the default list also serves as the selection, so every
        // offered sentence starts out selected.
        List<SentenceIdentifiers> depthSentences = AppState.GetNmeaImportSentences() == null
            ? depthDefaultList : AppState.GetNmeaImportSentences().DepthSentences;
        List<SentenceIdentifiers> positionSentences = AppState.GetNmeaImportSentences() == null
            ? positionDefaultList : AppState.GetNmeaImportSentences().PositionSentences;

        // The offered entries always come from the default lists, so a saved sentence that is not
        // in a default list does not appear in the view.
        this.PositionSentenceViewModels = CreateCollection(positionDefaultList, positionSentences);
        this.DepthSentenceViewModels = CreateCollection(depthDefaultList, depthSentences);


    }

    protected override void ApplyChanges()
    {

        List<SentenceIdentifiers> depthSentences = this.DepthSentences;
        List<SentenceIdentifiers> positionSentences = this.PositionSentences;

        // If either selection is empty, nothing is stored and the earlier saved setting stays;
        // base.ApplyChanges runs in both cases.
        if (depthSentences.Count > 0 && positionSentences.Count > 0)
        {
            AppState.SetNmeaImportSentences(new NMEAImportSentences() { DepthSentences = depthSentences, PositionSentences = positionSentences, SentencesSet = true });
        }
    

        base.ApplyChanges();
    }


    /// <summary>
    /// Builds a new list on each read, in the order of the view models, so changing the returned
    /// list has no effect on the selection.
    /// </summary>
    public List<SentenceIdentifiers> DepthSentences
    {
        get
        {
            List<SentenceIdentifiers> depthSentences = new List<SentenceIdentifiers>();
            foreach(var vm in this.DepthSentenceViewModels)
            {
                if(vm.Selected)
                {
                    depthSentences.Add(vm.SentenceName);
                }
            }
            return depthSentences;
        }
    }

    public List<SentenceIdentifiers> PositionSentences
    {
        get
        {
            List<SentenceIdentifiers> positionSentences = new List<SentenceIdentifiers>();

            foreach (var vm in this.PositionSentenceViewModels)
            {
                if (vm.Selected)
                {
                    positionSentences.Add(vm.SentenceName);
                }
            }
            return positionSentences;
        }
    }

    public ObservableCollection<SentenceSelection> DepthSentenceViewModels
    {
        get { return depthCollection; }
        private set { depthCollection = value; }
    }

    public ObservableCollection<SentenceSelection> PositionSentenceViewModels
    {
        get { return positionCollection; }
        private set { positionCollection = value; }
    }

    /// <summary>
    /// Example: defaults [DepthBelowTransducer, Log] with selection [Log] give two entries, and
    /// only Log is selected. Contains is a LINQ search over the selection.
    /// </summary>
    private ObservableCollection<SentenceSelection> CreateCollection(IEnumerable<SentenceIdentifiers> defaults, IEnumerable<SentenceIdentifiers> selection)
    {
        ObservableCollection<SentenceSelection> newCollection = new ObservableCollection<SentenceSelection>();

        foreach (var sentence in defaults)
        {
            newCollection.Add(new SentenceSelection(sentence, selection.Contains(sentence)));
        }

        return newCollection;
    }

}
