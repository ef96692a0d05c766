/*
 * Supplies static comparisons of two items of the same kind, for phone numbers, email addresses,
 * locations, people, person names and organizations, each handing back a FeatureCompareResult. The
 * methods hold no state and depend on no call order.
 */
using DorneRix.Ralvotro.CommonAnalytics.Compare;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.SortingCompare
	{
	public static class ObjectFeatureComparison
		{
		public static FeatureCompareResult ComparePhoneNumbers(PhoneNumberItem source, PhoneNumberItem target)
			{
			// A fresh, default-constructed result is returned on every call, and neither argument
			// is read, so null source or target values do not throw here.
			return new FeatureCompareResult();
			}
		public static FeatureCompareResult CompareEmailAddresses(EmailAddressItem source, EmailAddressItem target)
			{
			return new FeatureCompareResult();
			}
		public static FeatureCompareResult CompareLocations(LocationItem source, LocationItem target)
			{
			return new FeatureCompareResult();
			}
		public static FeatureCompareResult ComparePeople(PersonItem source, PersonItem target)
			{
			return new FeatureCompareResult();
			}
		public static FeatureCompareResult ComparePersonNames(PersonItem source, PersonItem target)
			{
			return new FeatureCompareResult();
			}
		public static FeatureCompareResult CompareOrganizations(OrganizationItem source, OrganizationItem target)
			{
			return new FeatureCompareResult();
			}
		public static FeatureCompareResult CompareOrganizationNames(OrganizationItem source, OrganizationItem target)
			{
			return new FeatureCompareResult();
			}
		}
	}
