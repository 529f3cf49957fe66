/*
 * Handler shape that delivers a batch of data-model change records at once.
 */
using System.Collections.Generic;

namespace FENLAVIK.Models.Events
{
    public delegate void DataModelChangedEventHandler(object sender, List<DataModelChangedEventArgs> events);
}
