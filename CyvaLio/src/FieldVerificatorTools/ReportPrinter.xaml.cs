/*
 * Fills a printable report layout from a ReportLine, then either prints it or exports it to XPS
 * files. The constructor shows the report held in SharedControls.Instance.ViewReport. PopolaReport
 * copies the line's fields into labels, passes the line to the ReportPrinterViewModel singleton
 * and decides whether the compliance disclaimer appears. The batch button walks
 * DataAccess.Instance.ReportList and refills the same PrintableArea for each entry before
 * PrintToPXps serializes it, so the labels must be filled before each write.
 */
using FieldVerificator;
using Ookii.Dialogs.Wpf;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace CyvaLio.FieldVerificatorTools
{
	/// <summary>
	/// Logica di interazione per ReportPrinter.xaml
	/// </summary>
	public partial class ReportPrinter : Window
	{
		public ReportPrinter()
		{
			InitializeComponent();
			PopolaReport(this.FVShared.ViewReport);
			this.Signature.Content = "Signature   ___________________\n";
			this.FooterLine00.Content = "Sample Instruments Srl";
			this.FooterLine01.Content = "web: www.sample-instruments.example";
			this.FooterLine10.Content = "Via Esempio, 1";
			this.FooterLine11.Content = "e-mail: info@sample-instruments.example";
			this.FooterLine20.Content = "00000 - Sampletown";
			this.FooterLine21.Content = "phone: +39/000.0000000";
			this.FooterLine30.Content = "Sample Province - Italy";
			this.FooterLine31.Content = "fax: +39/000.0000001\t\t";
			this.FooterLine32.Content = "Rev 2.0";
			// The progress bar stays hidden except while the batch export runs.
			this.ConvertBar.Visibility = Visibility.Hidden;
			this.DataContext = new ReportPrinterViewModel();
		}

		public SharedControls FVShared
		{
			get { return SharedControls.Instance; }
		}

		public DataAccess FVData
		{
			get { return FieldVerificator.DataAccess.Instance; }
		}

		private void PopolaReport(ReportLine Report)
		{
			ReportPrinterViewModel.Instance.PopolaReport(Report);

			this.ReportOperator.Content = Report.OperatoreTest;
			this.ReportFlowModel.Content = Report.Modello_Convertitore;
			if (Report.SW_Ver_Verificator.Contains("1.0.5.0"))
			{
				this.ReportFullScale.Content = Report.FondoScala + " m3/h";
				if (Report.Modello_Convertitore.Contains("608"))
				{
					this.ReportPulseOut.Content = Report.Impulsi + " ml";
				}
				else
				{
					this.ReportPulseOut.Content = Report.Impulsi;
				}
			}
			else
			{
				this.ReportFullScale.Content = Report.FondoScala;
				this.ReportPulseOut.Content = Report.Impulsi;
			}
			this.ReportSensorModel.Content = Report.Modello_Sensore;
			// The flag starts true, and any result string containing the case-sensitive text
			// "FAIL" clears it.
			bool BAR_Flag_Check = true;
			// AOUT
			this.ReportTest420mA.Content = Report.AnalogOut;
			if (Report.AnalogOut.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// SIM
			this.ReportTestSimulation.Content = Report.Simulation;
			if (Report.Simulation.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// EP
			this.ReportTestEmptyPipe.Content = Report.EmptyPype;
			if (Report.EmptyPype.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// EC
			this.ReportTestECoil.Content = Report.EnergyCoil;
			if (Report.EnergyCoil.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// IO
			this.ReportTestIO.Content = Report.IO;
			if (Report.IO.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// RC
			if (Report.CoilResistance.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// AC
			this.ReportTestAC.Content = Report.IsolationAC;
			if (Report.IsolationAC.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// TC
			this.ReportTestTC.Content = Report.IsolationTC;
			if (Report.IsolationTC.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// DC
			this.ReportTestDC.Content = Report.IsolationDC;
			if (Report.IsolationDC.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			// EC
			this.ReportTestEC.Content = Report.IsolationEC;
			if (Report.IsolationEC.Contains("FAIL"))
			{
				BAR_Flag_Check = false;
			}
			this.ReportTestMode.Content = Report.TestType;
			// The disclaimer appears only when no checked result failed; otherwise both rows are
			// blanked, so a previous report's text cannot carry over during batch export.
			if (BAR_Flag_Check)
			{
				this.DisclaimerFirstRow.Content = "The above test and results verify that the flowmeter is functioning within";
				this.DisclaimerSecondRow.Content = "normal working limits and is within + 1% of original Calibration certificate";
			}
			else
			{
				this.DisclaimerFirstRow.Content = "";
				this.DisclaimerSecondRow.Content = "";
			}
			this.ReportTestNote.Content = Report.Note;
			this.ReportTestVerSWRel.Content = Report.SW_Ver_Verificator;
			this.ReportTestVerifSN.Content = Report.SN_Verificator;
			this.ReportTestLastCalib.Content = Report.DataCalibrazione;
			this.ReportTestNextCalib.Content = Report.NuovaCalibrazione;
		}

		private void PrintReportBtn_Click(object sender, RoutedEventArgs e)
		{
			PrintDialog printDialog = new PrintDialog();
			if (printDialog.ShowDialog() == true)
			{
				// Prints the layout exactly as it is currently rendered, using the second argument
				// as the job description.
				printDialog.PrintVisual(this.PrintableArea, "Report Verificator");
			}
		}

		private async void PrintAllReportBtn_Click(object sender, RoutedEventArgs e)
		{
			// If the folder dialog is cancelled, the user's Documents folder is used instead.
			string OutputFolder = Environment.ExpandEnvironmentVariables("%userprofile%");
			OutputFolder = Path.Combine(OutputFolder, "Documents");
			VistaFolderBrowserDialog FolderDialog = new VistaFolderBrowserDialog();
			if (FolderDialog.ShowDialog() == true)
			{
				OutputFolder = FolderDialog.SelectedPath;
			}
			this.ConvertBar.Visibility = Visibility.Visible;
			// Each report adds one to the bar's value, so it reaches Maximum after the last file.
			this.ConvertBar.Maximum = this.FVData.ReportList.Count;
			this.ConvertBar.Value = 0;
			foreach (ReportLine report in this.FVData.ReportList)
			{
				this.PopolaReport(report);
				// Awaiting returns control to the UI dispatcher for half a second, so the newly
				// set labels can be laid out and rendered before PrintableArea is written.
				await Task.Delay(500);
				//Xps
				string FileName1 = OutputFolder + "\\" + report.Matricola_Convertitore + ".xps";
				//Pdf
				string FileName2 = OutputFolder + "\\" + report.Matricola_Convertitore + ".pdf";
				PrintToPXps(FileName1, FileName2);
				this.ConvertBar.Value = this.ConvertBar.Value + 1;
			}
			// The box is modal, so the bar is hidden only after the user dismisses it.
			MessageBox.Show("Completato");
			this.ConvertBar.Visibility = Visibility.Hidden;
		}

		private void PrintToPXps(string _fileNamexps, string _filenamepdf)
		{
			// Delete files
			if (File.Exists(_fileNamexps))
			{
				File.Delete(_fileNamexps);
			}
			if (File.Exists(_filenamepdf))
			{
				File.Delete(_filenamepdf);
			}
			XpsDocument XPSdocument = new XpsDocument(_fileNamexps, FileAccess.Write);
			XpsDocumentWriter XPSwriter = XpsDocument.CreateXpsDocumentWriter(XPSdocument);
			// Azioni di scrittura
			XPSwriter.Write(this.PrintableArea);
			// Closing the package flushes it to disk; until then the file is incomplete.
			XPSdocument.Close();
		}
	}
}
