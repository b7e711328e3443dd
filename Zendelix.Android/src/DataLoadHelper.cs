/*
 * Declares interfaces for requesting more data at a position, loading items, and signalling
 * exhausted data.
 */
namespace Zendelix
{
    public interface IDataRequestResponder {
		void RequestMoreData (int position);
    }

	public interface ILoadItems
	{
		void LoadItems(bool pulledToRefresh = false);
	}

    public interface IOnDemandDataLoad
    {
        bool HasNoMoreData { get; set; }
    }
}
