/// <summary>Declared as a field type on the enquiry page (Admin_EnquiryMaster); the page uses none of its members.</summary>
public class CustomerMaster
{
}
