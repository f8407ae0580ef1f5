namespace NGUIStandIn { }
