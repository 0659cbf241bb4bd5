#pragma warning disable 1591
namespace SAFTv2 {
    using System.Xml.Serialization;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IsNullable=false)]
    public partial class AuditFile {
        
        private Header headerField;
        
        private MasterFiles masterFilesField;
        
        private SourceDocuments sourceDocumentsField;
        
        [System.Xml.Serialization.XmlElementAttribute("Header")]
        public Header Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MasterFiles")]
        public MasterFiles MasterFiles {
            get {
                return this.masterFilesField;
            }
            set {
                this.masterFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SourceDocuments")]
        public SourceDocuments SourceDocuments {
            get {
                return this.sourceDocumentsField;
            }
            set {
                this.sourceDocumentsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class Header {
        
        private string auditFileVersionField;
        
        private string companyNameField;
        
        private System.DateTime startDateField;
        
        private System.DateTime endDateField;
        
        private System.DateTime dateCreatedField;
        
        [System.Xml.Serialization.XmlElementAttribute("AuditFileVersion")]
        public string AuditFileVersion {
            get {
                return this.auditFileVersionField;
            }
            set {
                this.auditFileVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CompanyName")]
        public string CompanyName {
            get {
                return this.companyNameField;
            }
            set {
                this.companyNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("StartDate", DataType="date")]
        public System.DateTime StartDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("EndDate", DataType="date")]
        public System.DateTime EndDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DateCreated", DataType="date")]
        public System.DateTime DateCreated {
            get {
                return this.dateCreatedField;
            }
            set {
                this.dateCreatedField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class MasterFiles {
        
        private object[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("Customer", typeof(Customer))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class Customer {
        
        private string customerIDField;
        
        private string accountIDField;
        
        private string customerTaxIDField;
        
        private string companyNameField;
        
        private AddressStructure billingAddressField;
        
        private string selfBillingIndicatorField;
        
        [System.Xml.Serialization.XmlElementAttribute("CustomerID")]
        public string CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AccountID")]
        public string AccountID {
            get {
                return this.accountIDField;
            }
            set {
                this.accountIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CustomerTaxID")]
        public string CustomerTaxID {
            get {
                return this.customerTaxIDField;
            }
            set {
                this.customerTaxIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CompanyName")]
        public string CompanyName {
            get {
                return this.companyNameField;
            }
            set {
                this.companyNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("BillingAddress")]
        public AddressStructure BillingAddress {
            get {
                return this.billingAddressField;
            }
            set {
                this.billingAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SelfBillingIndicator")]
        public string SelfBillingIndicator {
            get {
                return this.selfBillingIndicatorField;
            }
            set {
                this.selfBillingIndicatorField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class AddressStructure {
        
        private string addressDetailField;
        
        private string cityField;
        
        private string postalCodeField;
        
        private string countryField;
        
        [System.Xml.Serialization.XmlElementAttribute("AddressDetail")]
        public string AddressDetail {
            get {
                return this.addressDetailField;
            }
            set {
                this.addressDetailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("City")]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PostalCode")]
        public string PostalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Country")]
        public string Country {
            get {
                return this.countryField;
            }
            set {
                this.countryField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class SourceDocuments {
        
        private SourceDocumentsSalesInvoices salesInvoicesField;
        
        [System.Xml.Serialization.XmlElementAttribute("SalesInvoices")]
        public SourceDocumentsSalesInvoices SalesInvoices {
            get {
                return this.salesInvoicesField;
            }
            set {
                this.salesInvoicesField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class SourceDocumentsSalesInvoices {
        
        private string numberOfEntriesField;
        
        private decimal totalDebitField;
        
        private decimal totalCreditField;
        
        private SourceDocumentsSalesInvoicesInvoice[] invoiceField;
        
        [System.Xml.Serialization.XmlElementAttribute("NumberOfEntries", DataType="integer")]
        public string NumberOfEntries {
            get {
                return this.numberOfEntriesField;
            }
            set {
                this.numberOfEntriesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TotalDebit")]
        public decimal TotalDebit {
            get {
                return this.totalDebitField;
            }
            set {
                this.totalDebitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TotalCredit")]
        public decimal TotalCredit {
            get {
                return this.totalCreditField;
            }
            set {
                this.totalCreditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Invoice")]
        public SourceDocumentsSalesInvoicesInvoice[] Invoice {
            get {
                return this.invoiceField;
            }
            set {
                this.invoiceField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class SourceDocumentsSalesInvoicesInvoice {
        
        private string invoiceNoField;
        
        private InvoiceStatus invoiceStatusField;
        
        private string hashField;
        
        private string periodField;
        
        private System.DateTime invoiceDateField;
        
        private InvoiceType invoiceTypeField;
        
        private string selfBillingIndicatorField;
        
        private System.DateTime systemEntryDateField;
        
        private string customerIDField;
        
        private ShippingPointStructure[] shipToField;
        
        private ShippingPointStructure[] shipFromField;
        
        private SourceDocumentsSalesInvoicesInvoiceLine[] lineField;
        
        private SourceDocumentsSalesInvoicesInvoiceDocumentTotals documentTotalsField;
        
        [System.Xml.Serialization.XmlElementAttribute("InvoiceNo")]
        public string InvoiceNo {
            get {
                return this.invoiceNoField;
            }
            set {
                this.invoiceNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InvoiceStatus")]
        public InvoiceStatus InvoiceStatus {
            get {
                return this.invoiceStatusField;
            }
            set {
                this.invoiceStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Hash")]
        public string Hash {
            get {
                return this.hashField;
            }
            set {
                this.hashField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Period", DataType="integer")]
        public string Period {
            get {
                return this.periodField;
            }
            set {
                this.periodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InvoiceDate", DataType="date")]
        public System.DateTime InvoiceDate {
            get {
                return this.invoiceDateField;
            }
            set {
                this.invoiceDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InvoiceType")]
        public InvoiceType InvoiceType {
            get {
                return this.invoiceTypeField;
            }
            set {
                this.invoiceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SelfBillingIndicator", DataType="integer")]
        public string SelfBillingIndicator {
            get {
                return this.selfBillingIndicatorField;
            }
            set {
                this.selfBillingIndicatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SystemEntryDate")]
        public System.DateTime SystemEntryDate {
            get {
                return this.systemEntryDateField;
            }
            set {
                this.systemEntryDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CustomerID")]
        public string CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ShipTo")]
        public ShippingPointStructure[] ShipTo {
            get {
                return this.shipToField;
            }
            set {
                this.shipToField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ShipFrom")]
        public ShippingPointStructure[] ShipFrom {
            get {
                return this.shipFromField;
            }
            set {
                this.shipFromField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Line")]
        public SourceDocumentsSalesInvoicesInvoiceLine[] Line {
            get {
                return this.lineField;
            }
            set {
                this.lineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DocumentTotals")]
        public SourceDocumentsSalesInvoicesInvoiceDocumentTotals DocumentTotals {
            get {
                return this.documentTotalsField;
            }
            set {
                this.documentTotalsField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class ShippingPointStructure {
        
        private string deliveryIDField;
        
        private System.DateTime deliveryDateField;
        
        private bool deliveryDateSpecifiedField;
        
        [System.Xml.Serialization.XmlElementAttribute("DeliveryID")]
        public string DeliveryID {
            get {
                return this.deliveryIDField;
            }
            set {
                this.deliveryIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DeliveryDate", DataType="date")]
        public System.DateTime DeliveryDate {
            get {
                return this.deliveryDateField;
            }
            set {
                this.deliveryDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeliveryDateSpecified {
            get {
                return this.deliveryDateSpecifiedField;
            }
            set {
                this.deliveryDateSpecifiedField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class SourceDocumentsSalesInvoicesInvoiceLine {
        
        private string lineNumberField;
        
        private string productCodeField;
        
        private string productDescriptionField;
        
        private decimal quantityField;
        
        private decimal unitPriceField;
        
        private System.DateTime taxPointDateField;
        
        private string descriptionField;
        
        private decimal itemField;
        
        private ItemChoiceType itemElementNameField;
        
        private Tax taxField;
        
        [System.Xml.Serialization.XmlElementAttribute("LineNumber", DataType="integer")]
        public string LineNumber {
            get {
                return this.lineNumberField;
            }
            set {
                this.lineNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ProductCode")]
        public string ProductCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ProductDescription")]
        public string ProductDescription {
            get {
                return this.productDescriptionField;
            }
            set {
                this.productDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Quantity")]
        public decimal Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("UnitPrice")]
        public decimal UnitPrice {
            get {
                return this.unitPriceField;
            }
            set {
                this.unitPriceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TaxPointDate", DataType="date")]
        public System.DateTime TaxPointDate {
            get {
                return this.taxPointDateField;
            }
            set {
                this.taxPointDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CreditAmount", typeof(decimal))]
        [System.Xml.Serialization.XmlElementAttribute("DebitAmount", typeof(decimal))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public decimal Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Tax")]
        public Tax Tax {
            get {
                return this.taxField;
            }
            set {
                this.taxField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class Tax {
        
        private decimal taxPercentageField;
        
        [System.Xml.Serialization.XmlElementAttribute("TaxPercentage")]
        public decimal TaxPercentage {
            get {
                return this.taxPercentageField;
            }
            set {
                this.taxPercentageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public partial class SourceDocumentsSalesInvoicesInvoiceDocumentTotals {
        
        private decimal taxPayableField;
        
        private decimal netTotalField;
        
        private decimal grossTotalField;
        
        [System.Xml.Serialization.XmlElementAttribute("TaxPayable")]
        public decimal TaxPayable {
            get {
                return this.taxPayableField;
            }
            set {
                this.taxPayableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("NetTotal")]
        public decimal NetTotal {
            get {
                return this.netTotalField;
            }
            set {
                this.netTotalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("GrossTotal")]
        public decimal GrossTotal {
            get {
                return this.grossTotalField;
            }
            set {
                this.grossTotalField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum InvoiceStatus {
        
        N,
        
        A,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum InvoiceType {
        
        FT = 1,
        
        ND,
        
        NC,
        
        VD,
        
        TV,
        
        TD,
        
        AA,
        
        DA,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum ItemChoiceType {
        
        CreditAmount,
        
        DebitAmount,
    }
}
#pragma warning restore 1591
