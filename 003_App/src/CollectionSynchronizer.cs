/*
 * Mirrors two IList collections in both directions, passing items through a converter: Convert for
 * input to output and ConvertBack for output to input. StartSynchronizing registers this object
 * with the weak CollectionChangedEventManager on both lists and copies the input into the output.
 * Each later change event from either list is replayed on the other list, with the target
 * unsubscribed during the write so that its own change events don't come back here. A Reset
 * rebuilds the other list completely, and lists that don't implement INotifyCollectionChanged are
 * copied but never watched.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

/// <summary>
/// Keeps an output collection synchronised with an input collection.
/// </summary>
public sealed class CollectionSynchronizer 
    : IWeakEventListener
{

    #region Header 

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="CollectionSynchronizer"/> class
    /// </summary>
    /// <param name="inputCollection">The input collection.</param>
    /// <param name="outputCollection">The output collection.</param>
    /// <param name="converter">
    /// Converts the input collection items to suit the
    /// collection type of the outgoing collection items
    /// </param>
    public CollectionSynchronizer(
        IList inputCollection, IList outputCollection, IValueConverter2 converter
    ) {
        // A null converter is allowed: ConvertToOuput and ConvertFromOutput then pass items
        // through unchanged.
        _inputCollection = inputCollection;
        _outputCollection = outputCollection;
        _converter = converter;
    }
    
    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="CollectionSynchronizer"/> class.
    /// </summary>
    /// <param name="inputCollection">The input collection.</param>
    /// <param name="outputCollection">The output collection.</param>
    public CollectionSynchronizer(
        IList inputCollection, IList outputCollection
    ) : this(inputCollection, outputCollection, _defaultConverter) {}

    #endregion //Header

    #region Internal Fields

    private readonly IList _inputCollection;
    private readonly IList _outputCollection;
    private readonly IValueConverter2 _converter;
    /// <summary>
    /// One shared instance serves every synchronizer built with the two-argument constructor.
    /// </summary>
    private static readonly IValueConverter2 _defaultConverter =
        new IdentityConverter();

    #endregion //Internal Fields

    #region Methods

    #region Public Interface

    /// <summary>
    /// Listens to both collections and copies the input collection
    /// into the output collection.
    /// </summary>
    public void StartSynchronizing() {
        // After copying input to output, the output is converted back and compared with the input;
        // when the round trip doesn't reproduce the input, the input is rebuilt from the output so
        // both sides agree. With the identity converter the second copy is skipped.
        SubscribeCollection(_inputCollection);
        SubscribeCollection(_outputCollection);
        SynchroniseSingleCollection(_inputCollection, _outputCollection,
                                     new Converter<object, object>(ConvertToOuput));
        if (!ContainsSameObjects()) {
            SynchroniseSingleCollection(_outputCollection, _inputCollection,
                                         new Converter<object, object>(ConvertFromOutput));
        }
    }

    /// <summary>
    /// Stops listening to both collections.
    /// </summary>
    public void StopSynchronizing() {
        UnsubscribeCollection(_inputCollection);
        UnsubscribeCollection(_outputCollection);
    }

    #endregion //Public Interface

    #region IWeakEventListener Members

    /// <summary>
    /// Receives the event and synchronises the two collections
    /// </summary>
    /// <param name="managerType">
    /// The type of the <see cref="WeakEventManager"/>
    /// calling this method.
    /// </param>
    /// <param name="sender">Object that originated the event.</param>
    /// <param name="e">Event data.</param>
    public bool ReceiveWeakEvent(
        Type managerType, object sender, EventArgs e
    ) {
        UpdateCollection(sender as IList, e as NotifyCollectionChangedEventArgs);
        // Reports every event as handled to the weak event manager.
        return true;
    }

    #endregion //IWeakEventListener Members

    #region Protected Interface

    protected void SubscribeCollection(IList collection) {
        // Collections without change notification are skipped, so later edits to them are never
        // mirrored.
        if (collection as INotifyCollectionChanged != null)
            CollectionChangedEventManager.AddListener(
                collection as INotifyCollectionChanged, this
            );
    }

    protected void UnsubscribeCollection(IList collection) {
        if (collection as INotifyCollectionChanged != null)
            CollectionChangedEventManager.RemoveListener(
                collection as INotifyCollectionChanged, this
            );
    }

    #endregion //Protected Interface

    #region Private Helpers

    #region UpdateCollection...

    private void UpdateCollection(
        IList sender, NotifyCollectionChangedEventArgs e
    ) {
        IList gOutgoing = sender as IList;

        // The sender is the list that changed; its changes are replayed onto the other list.
        switch (e.Action) {
            case NotifyCollectionChangedAction.Add:
                ExecuteCollectionUpdate(
                    HandleSimpleCollectionAdd, gOutgoing, e
                );
                break;
            case NotifyCollectionChangedAction.Move:
                ExecuteCollectionUpdate(
                    HandleSimpleCollectionMove, gOutgoing, e
                );
                break;
            case NotifyCollectionChangedAction.Remove:
                ExecuteCollectionUpdate(
                    HandleSimpleCollectionRemove, gOutgoing, e
                );
                break;
            case NotifyCollectionChangedAction.Replace:
                ExecuteCollectionUpdate(
                    HandleSimpleCollectionReplace, gOutgoing, e
                );
                break;
            case NotifyCollectionChangedAction.Reset:
                InitiateCollectionUpdateFrom(gOutgoing); break;
        }
    }

    private void HandleSimpleCollectionMove(
        IList collection,
        NotifyCollectionChangedEventArgs coll_args,
        Converter<object, object> valueConverter)
    {
        // Move arguments carry the moved items as both old and new items, so removing at the old
        // index and inserting at the new one reproduces the move, e.g. item 0 of a, b, c moved to
        // 2 gives b, c, then b, c, a.
        HandleSimpleCollectionRemove(collection, coll_args, valueConverter);
        HandleSimpleCollectionAdd(collection, coll_args, valueConverter);
    }

    private void ExecuteCollectionUpdate(
        CollectionChangeHandler _delUpdateSpecificCollection, 
        IList outgoingCollection, 
        NotifyCollectionChangedEventArgs e)
    {
        // The direction is chosen by reference identity: the input feeds the output through
        // Convert, and every other sender feeds the input through ConvertBack.
        if (object.ReferenceEquals(outgoingCollection, _inputCollection)) {
            ExecuteCollectionUpdate(
                _outputCollection, _delUpdateSpecificCollection, e,
                new Converter<object, object>(ConvertToOuput)
            );
        }
        else ExecuteCollectionUpdate(
                _inputCollection, _delUpdateSpecificCollection, e,
                new Converter<object, object>(ConvertFromOutput)
            );
    }

    private void ExecuteCollectionUpdate(
        IList collection,
        CollectionChangeHandler operation,
        NotifyCollectionChangedEventArgs operationArgs,
        Converter<object, object> valueConverter)
    {
        // Muting the target while it changes stops its change event from being replayed back onto
        // the list that started the update.
        UnsubscribeCollection(collection);
        operation(collection, operationArgs, valueConverter);
        SubscribeCollection(collection);
    }

    private void HandleSimpleCollectionAdd(
        IList collection,
        NotifyCollectionChangedEventArgs coll_args,
        Converter<object, object> valueConverter)
    {
        for (
            int i = coll_args.NewItems.Count, n = 0; n < i; ++n
        ) {
            // New items keep their order from NewStartingIndex, e.g. two items at index 2 land at
            // 2 and 3; an index past the end appends.
            int index = coll_args.NewStartingIndex + n;
            if (index > collection.Count)
                collection.Add(valueConverter(coll_args.NewItems[n]));
            else collection.Insert(
                    index, valueConverter(coll_args.NewItems[n])
                );
        }
    }
    #endregion //UpdateCollection...

    #region SynchroniseSingleCollection...

    private void SynchroniseSingleCollection(
        IList sourceCollection,
        IList targetCollection,
        Converter<object, object> valueConverter)
    {
        UnsubscribeCollection(targetCollection);

        // Rebuilds the target in source order, muted like any other update.
        targetCollection.Clear();
        foreach (var obj_value in sourceCollection) {
            targetCollection.Add(
                valueConverter.Invoke(obj_value)
            );
        }
        SubscribeCollection(targetCollection);
    }
    #endregion //SynchroniseSingleCollection...

    #region InitiateCollectionUpdateFrom...

    private void InitiateCollectionUpdateFrom(IList reset_collection) {
        if (object.ReferenceEquals(reset_collection, _inputCollection))
            SynchroniseSingleCollection(_inputCollection, 
                _outputCollection,
                new Converter<object, object>(ConvertToOuput)); 
        else SynchroniseSingleCollection(_outputCollection, 
                _inputCollection,
                new Converter<object, object>(ConvertFromOutput));
    }
    #endregion //InitiateCollectionUpdateFrom...

    #region HandleSimpleCollectionRemove

    private void HandleSimpleCollectionRemove(
        IList collection,
        NotifyCollectionChangedEventArgs coll_args,
        Converter<object, object> valueConverter)
    {
        // Removing at the same index each time works because every removal shifts later items
        // down, e.g. three old items at index 4 take out the original positions 4, 5 and 6.
        for (
            int i = coll_args.OldItems.Count,
                n = 0; n < i; ++n
        )
            collection.RemoveAt(coll_args.OldStartingIndex);
    }
    #endregion //HandleSimpleCollectionRemove

    #region HandleSimpleCollectionReplace

    private void HandleSimpleCollectionReplace(
        IList collection,
        NotifyCollectionChangedEventArgs coll_args,
        Converter<object, object> valueConverter)
    {
        // A replace is mirrored as removing the old items and inserting the new ones at
        // NewStartingIndex.
        HandleSimpleCollectionRemove(
            collection, coll_args, valueConverter
        );
        HandleSimpleCollectionAdd(
            collection, coll_args, valueConverter
        );
    }
    #endregion //HandleSimpleCollectionReplace

    #region ContainsSameObjects

    private bool ContainsSameObjects() {
        // Compares in order with default equality, so lists of different length or order never
        // match.
        return _inputCollection.Cast<object>()
            .SequenceEqual(
                _outputCollection.Cast<object>()
                .Select(obj_value => ConvertFromOutput(obj_value)));
    }

    #endregion //ContainsSameObjects

    #region Type Converters

    private object ConvertToOuput(object obj) { return _converter == null ? obj : _converter.Convert(obj); }
    private object ConvertFromOutput(object obj) { return _converter == null ? obj : _converter.ConvertBack(obj); }
    #endregion //Type Converters

    /// <summary>
    /// The first parameter receives the list being changed, not event arguments.
    /// </summary>
    private delegate void CollectionChangeHandler(
            IList coll_args,
            NotifyCollectionChangedEventArgs operationArgs,
            Converter<object, object> valueConverter
    );

    internal sealed class IdentityConverter : IValueConverter2 {
        public IdentityConverter() {
        }

        public object Convert(object value) {
            return value;
        }

        public object ConvertBack(object value) {
            return value;
        }
    }
    #endregion //Private Helpers

    #endregion //Methods

}
