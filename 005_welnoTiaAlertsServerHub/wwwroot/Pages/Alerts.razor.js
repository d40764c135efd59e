// Module the Alerts page imports after it renders; the page calls none of its functions.
export {};
