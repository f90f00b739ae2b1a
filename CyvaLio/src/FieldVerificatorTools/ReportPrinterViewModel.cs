/*
 * Copies one report record into shared report fields, joining the company with its location and
 * turning decimal commas into points. The model is reached through a single instance created on
 * first use.
 */
using FieldVerificator;

namespace CyvaLio.FieldVerificatorTools;

public class ReportPrinterViewModel : ObservableObject
{
    public ReportPrinterViewModel()
    {
    }

    #region istanza e proprietà
    private static ReportPrinterViewModel? _instance;
    
    public static ReportPrinterViewModel Instance
    {
        get
        {
            // Created on the first read of Instance and reused by every later read.
            _instance ??= new ReportPrinterViewModel();
            return _instance;
        }
    }

    #endregion // istanza e proprietà

    public void PopolaReport(ReportLine Report)
    {
        FieldVerificatorShared.ReportDate = Report.Data_Test;
        // A null or empty location leaves the company alone; company "Alfa" with location "Roma"
        // gives "Alfa - Roma".
        if (Report.CompanyLocation is not null && Report.CompanyLocation != "")
        {
            FieldVerificatorShared.ReportCompany = Report.Company + " - " + Report.CompanyLocation;
        }
        else
        {
            FieldVerificatorShared.ReportCompany = Report.Company;
        }

        FieldVerificatorShared.ReportCustomer = Report.Customer;
        FieldVerificatorShared.ReportLocation = Report.CustomerLocation;
        FieldVerificatorShared.ReportFlowPartN = Report.Matricola_Convertitore;
        // Turns a value such as "1,25" into "1.25".
        FieldVerificatorShared.ReportKA = Report.KA.Replace(',', '.');
        FieldVerificatorShared.ReportSensorPartN = Report.Matricola_Sensore;
        FieldVerificatorShared.ReportTestRL = Report.CoilResistance.Replace(',', '.');

    }
    /// <summary>
    /// Read from SharedControls.Instance on each access, so the writes in PopolaReport go to that
    /// object.
    /// </summary>
    public SharedControls FieldVerificatorShared => SharedControls.Instance;
}
