namespace welnoTia.Milestone.Federated.Shared.Models
{ }
